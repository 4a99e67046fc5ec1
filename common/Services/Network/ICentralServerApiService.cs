namespace Odyssey.WPF.Common.Services.Network;

public interface ICentralServerApiService
{
    /// <summary>
    /// Null when no answer came; every verdict of the server arrives in Status.
    /// </summary>
    Task<ActivationResult?> ActivateAsync(string code, string appType, string fingerprint, bool forceReplace);
}

public record ActivationResult(string? Status, string? Message, string? AcademyId, string? AcademyName, string? StudentRef);
