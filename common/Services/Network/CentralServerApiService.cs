using System.Net.Http.Json;
using System.Text.Json;

namespace Odyssey.WPF.Common.Services.Network;

/// <summary>
/// 중앙 서버 API — HttpClient 의 BaseAddress 가 서버 주소다.
/// </summary>
public class CentralServerApiService : ICentralServerApiService
{
    private readonly HttpClient _http;

    public CentralServerApiService(HttpClient http)
    {
        _http = http;
    }

    public async Task<ActivationResult?> ActivateAsync(string code, string appType, string fingerprint, bool forceReplace)
    {
        try
        {
            // Web defaults apply, so the server's lowercase JSON fields such as "status" map onto
            // ActivationResult's properties.
            using var response = await _http.PostAsJsonAsync("api/activation", new { code, appType, fingerprint, forceReplace });
            // A non-success status throws HttpRequestException and so also gives null, like a
            // timeout or an unreadable body.
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<ActivationResult>();
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or JsonException)
        {
            return null;
        }
    }
}
