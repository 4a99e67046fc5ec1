using Odyssey.WPF.Common.Models.Domain;

namespace Odyssey.WPF.Common.Services.App;

/// <summary>
/// 로그인한 사용자 — Login 이 채우고 Logout 이 비운다.
/// </summary>
public class SessionService
{
    public string? Code { get; private set; }

    public string? Role { get; private set; }

    public StudentInfo? Student { get; private set; }

    /// <summary>
    /// All three are set together. Nothing shown changes one alone.
    /// </summary>
    public void Login(string code, string role, StudentInfo student)
    {
        Code = code;
        Role = role;
        Student = student;
    }

    /// <summary>
    /// Clears all three, so a null Code means no one is logged in.
    /// </summary>
    public void Logout()
    {
        Code = null;
        Role = null;
        Student = null;
    }
}
