using System.Threading.Tasks;
using Odyssey.WPF.Common.ViewModels.Base;

namespace Odyssey.WPF.Home.ViewModels.Startup;

/// <summary>
/// 콘텐츠 DB 안내 화면 — 사용자가 다시 시도를 요청할 때까지 대기한다.
/// </summary>
public class ContentDbNoticeViewModel : BaseViewModel
{
    /// <summary>
    /// Starts true, and WaitForRetryAsync sets it true again, so the button works on every wait.
    /// </summary>
    private bool _canRetry = true;
    private TaskCompletionSource<bool>? _tcs;

    public bool CanRetry
    {
        get => _canRetry;
        set => SetProperty(ref _canRetry, value);
    }

    /// <summary>사용자가 다시 시도를 요청할 때까지 대기한다.</summary>
    public Task WaitForRetryAsync()
    {
        CanRetry = true;
        // A fresh source per wait; a click before any wait only clears CanRetry and completes
        // nothing.
        _tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        return _tcs.Task;
    }

    /// <summary>사용자가 다시 시도 버튼을 눌렀을 때 호출된다.</summary>
    public void RequestRetry()
    {
        if (!CanRetry)
            return;

        // Cleared before completing so repeated clicks resolve the wait only once.
        CanRetry = false;
        _tcs?.TrySetResult(true);
    }
}
