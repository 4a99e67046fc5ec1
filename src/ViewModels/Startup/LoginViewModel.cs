/*
 * Handles the code login screen: the trimmed code goes to IAuthService.LoginAsync, and the result
 * becomes either ErrorMessage or a success NoticeMessage. Codes reach the log only through
 * MaskCode. IsLoading is set for the call and cleared in finally, and it gates LoginCommand.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Odyssey.WPF.Common.Services.App;
using Odyssey.WPF.Common.Services.Auth;
using Odyssey.WPF.Common.Services.Database;
using Odyssey.WPF.Common.Services.Navigation;
using Odyssey.WPF.Common.Services.System;
using Odyssey.WPF.Common.ViewModels.Base;

namespace Odyssey.WPF.Home.ViewModels.Startup;

public class LoginViewModel : BaseViewModel
{
    private readonly IAuthService _authService;
    private readonly NavigationService _navigationService;
    private readonly DataDatabaseService _dataDb;
    private readonly SessionService _session;
    private readonly IServiceProvider _services;
    private readonly LogService _log;
    private bool _isLoading;
    private string _code = string.Empty;
    private string _errorMessage = string.Empty;
    private string _noticeMessage = string.Empty;

    public string Code
    {
        get => _code;
        set => SetProperty(ref _code, value);
    }

    public string ErrorMessage
    {
        get => _errorMessage;
        set => SetProperty(ref _errorMessage, value);
    }

    public bool IsLoading
    {
        get => _isLoading;
        set => SetProperty(ref _isLoading, value);
    }

    public string NoticeMessage
    {
        get => _noticeMessage;
        set => SetProperty(ref _noticeMessage, value);
    }

    public ICommand LoginCommand { get; }

    public LoginViewModel(
        IAuthService authService,
        NavigationService navigationService,
        DataDatabaseService dataDb,
        SessionService session,
        IServiceProvider services,
        LogService log)
    {
        _authService = authService;
        _navigationService = navigationService;
        _dataDb = dataDb;
        _session = session;
        _services = services;
        _log = log;

        LoginCommand = new RelayCommand(async () => await LoginAsync(), () => !IsLoading);
    }

    private async Task LoginAsync()
    {
        // Both messages are cleared first so that text from an earlier attempt does not remain.
        ErrorMessage = string.Empty;
        NoticeMessage = string.Empty;

        var code = (Code ?? string.Empty).Trim();

        if (code.Length == 0)
        {
            ErrorMessage = "선생님께 받으신 설치·로그인 코드를 입력해 주세요. (예: ODY-XXXX-XXXX)";
            return;
        }

        IsLoading = true;
        _log.Info($"로그인 시도 — 코드={MaskCode(code)}");

        try
        {
            var result = await _authService.LoginAsync(code);
            if (!result.Success)
            {
                // A failed result without an ErrorMessage falls back to a generic failure text.
                ErrorMessage = result.ErrorMessage ?? "로그인에 실패했습니다.";
                _log.Info($"로그인 실패 — 코드={MaskCode(code)} / 사유={ErrorMessage}");
                return;
            }

            _log.Info($"로그인 성공 — 코드={MaskCode(code)}");
            // Success only sets the notice text; this method does not navigate anywhere.
            NoticeMessage = "로그인 성공 — 학습 화면은 준비 중입니다.";
        }
        catch (Exception ex)
        {
            // Exceptions from the login call are shown as a restart hint and logged with the
            // masked code, so they do not escape the command handler.
            ErrorMessage = "로그인 중 문제가 발생했습니다.\n앱을 껐다가 다시 실행해 주세요.";
            _log.Error($"로그인 오류 — 코드={MaskCode(code)}", ex);
        }
        finally
        {
            IsLoading = false;
        }
    }

    /// <summary>
    /// Keeps the first four characters and replaces the rest with stars: "ODY-1234-5678" (13
    /// characters) becomes "ODY-" followed by 9 stars. A code of 4 or fewer characters, such as
    /// "AB", becomes all stars ("**").
    /// </summary>
    private static string MaskCode(string code) =>
        code.Length <= 4 ? new string('*', code.Length) : code[..4] + new string('*', code.Length - 4);
}
