using System.Net.Http.Json;
using System.Reflection;
using System.Security.Cryptography;
using Odyssey.WPF.Common.Services.App;

namespace Odyssey.WPF.Common.Services.System;

/// <summary>
/// 중앙 서버에 콘텐츠와 앱의 새 버전을 묻는다.
/// </summary>
public class UpdateService
{
    private readonly HttpClient _http;
    private readonly string _contentPath;
    private readonly LogService _log;

    public UpdateService(HttpClient http, AppPaths paths, LogService log)
    {
        _http = http;
        _contentPath = Path.Combine(paths.LocalFolder, "content.db");
        _log = log;
    }

    /// <summary>
    /// Downloads content.db again when it is missing or its SHA-256 differs from the served one;
    /// failures are logged, never thrown.
    /// </summary>
    public async Task CheckContentUpdateAsync()
    {
        try
        {
            var served = await _http.GetFromJsonAsync<ContentVersion>("api/content/version");
            if (File.Exists(_contentPath)
                && string.Equals(served?.Version, Convert.ToHexStringLower(SHA256.HashData(File.ReadAllBytes(_contentPath))), StringComparison.OrdinalIgnoreCase))
            {
                _log.Info("콘텐츠 최신 버전 확인");
                return;
            }

            var bytes = await _http.GetByteArrayAsync("api/content");
            Directory.CreateDirectory(Path.GetDirectoryName(_contentPath)!);
            // Written beside the target first so a broken download never replaces a good file.
            var downloadPath = _contentPath + ".download";
            await File.WriteAllBytesAsync(downloadPath, bytes);
            File.Move(downloadPath, _contentPath, overwrite: true);
            _log.Info($"콘텐츠 다운로드 완료 — {bytes.Length} bytes");
        }
        catch (Exception ex)
        {
            _log.Error("콘텐츠 업데이트 확인 실패", ex);
        }
    }

    /// <summary>
    /// Compares the running program's version with the server's minimum and latest versions.
    /// </summary>
    public async Task<AppUpdateStatus> CheckAppUpdateAsync(string appType)
    {
        try
        {
            var versions = await _http.GetFromJsonAsync<AppVersions>($"api/app/{appType}/version");
            if (!Version.TryParse(versions?.MinimumVersion, out var minimum) || !Version.TryParse(versions.LatestVersion, out var latest))
                return AppUpdateStatus.CheckFailed;

            var current = Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(0, 0);
            _log.Info($"앱 버전 확인 — 현재={current}, 최신={latest}, 최소={minimum}");
            return current < minimum ? AppUpdateStatus.RequiredFailed
                : current < latest ? AppUpdateStatus.OptionalFailed
                : AppUpdateStatus.UpToDate;
        }
        catch (Exception ex)
        {
            _log.Error("앱 업데이트 확인 실패", ex);
            return AppUpdateStatus.CheckFailed;
        }
    }

    private record ContentVersion(string? Version);

    private record AppVersions(string? LatestVersion, string? MinimumVersion);
}
