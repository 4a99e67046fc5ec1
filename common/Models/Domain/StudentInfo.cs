namespace Odyssey.WPF.Common.Models.Domain;

/// <summary>
/// Record equality compares both code and name, which the login test relies on.
/// </summary>
public record StudentInfo(string StudentCode, string Name);
