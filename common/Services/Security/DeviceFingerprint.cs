using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace Odyssey.WPF.Common.Services.Security;

/// <summary>
/// 이 PC 를 가리키는 값들의 SHA-256 — 어느 OS 에서든 얻을 수 있는 값만 쓴다.
/// </summary>
public static class DeviceFingerprint
{
    /// <summary>
    /// The names of the sources that the last Get used, for the log.
    /// </summary>
    public static string LastSourceInfo { get; private set; } = string.Empty;

    public static string Get()
    {
        (string Name, string? Value)[] sources =
        [
            ("machineGuid", OperatingSystem.IsWindows()
                ? Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Cryptography", "MachineGuid", null) as string
                : null),
            ("machineId", File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : null),
            ("machineName", Environment.MachineName),
            ("processorCount", Environment.ProcessorCount.ToString()),
        ];
        var used = sources.Where(source => !string.IsNullOrEmpty(source.Value)).ToArray();
        LastSourceInfo = string.Join(",", used.Select(source => source.Name));
        return Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(string.Join("|", used.Select(source => source.Value)))));
    }
}
