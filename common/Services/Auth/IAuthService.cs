namespace Odyssey.WPF.Common.Services.Auth;

public interface IAuthService
{
    Task<LoginResult> LoginAsync(string code);

    Task<bool> VerifyLocationAsync();

    /// <summary>
    /// Must leave SessionService empty; the logout test checks that Code and Student are null.
    /// </summary>
    Task LogoutAsync();
}
