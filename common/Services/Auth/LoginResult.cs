using Odyssey.WPF.Common.Models.Domain;

namespace Odyssey.WPF.Common.Services.Auth;

/// <summary>
/// A failed login is a result, not an exception; ErrorMessage is set only on failure.
/// </summary>
public record LoginResult(bool Success, string? Role, StudentInfo? Student, string? ErrorMessage)
{
    public static LoginResult Ok(string role, StudentInfo student) => new(true, role, student, null);

    public static LoginResult Fail(string message) => new(false, null, null, message);
}
