namespace Odyssey.WPF.Common.Services.Security;

/// <summary>
/// Fingerprint ties the record to one machine; IsActivated compares it with DeviceFingerprint.Get.
/// </summary>
public record ActivationInfo(
    string AppType, string Fingerprint, string? AcademyId, string? AcademyName, DateTime ActivatedAt, string SourceCode);
