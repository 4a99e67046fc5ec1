/*
 * Drives first-run activation: the trimmed code, the app type and a device fingerprint go to the
 * central server, and the returned status picks the outcome. On activated or already_active, it
 * saves the activation info, creates a local student account under the same code and finishes the
 * completion task. On replace_required, a confirmation panel appears whose force command resends
 * the request with forceReplace set. Every other status only sets ErrorMessage.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Odyssey.WPF.Common.Services.Database;
using Odyssey.WPF.Common.Services.Network;
using Odyssey.WPF.Common.Services.Security;
using Odyssey.WPF.Common.Services.System;
using Odyssey.WPF.Common.ViewModels.Base;

namespace Odyssey.WPF.Home.ViewModels.Startup;

/// <summary>
/// 첫 실행 활성화 화면 — 선생님이 받은 학생 코드를 입력해 계정을 개통한다.
/// 성공하면 계정 정보를 저장하고 WaitForCompletionAsync 가 끝나 다음 단계로 넘어간다.
/// </summary>
public class ActivationViewModel : BaseViewModel
{
    /// <summary>
    /// Sent to the server as the app type and stored in the saved activation info.
    /// </summary>
    private const string ThisAppType = "home";

    private readonly ICentralServerApiService _centralApi;
    private readonly DataDatabaseService _dataDb;
    private readonly LogService _log;

    /// <summary>
    /// Completed on success; RunContinuationsAsynchronously keeps the awaiting code from running
    /// inline inside TrySetResult during the command handler.
    /// </summary>
    private readonly TaskCompletionSource _completed = new(TaskCreationOptions.RunContinuationsAsynchronously);

    private string _code = string.Empty;
    private string _errorMessage = string.Empty;
    private bool _isLoading;
    private bool _isReplaceConfirmVisible;
    private bool _isNormalVisible = true;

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

    public bool IsReplaceConfirmVisible
    {
        get => _isReplaceConfirmVisible;
        set
        {
            SetProperty(ref _isReplaceConfirmVisible, value);
            // Setting the confirmation flag always sets the normal-panel flag to its opposite, so
            // the view shows only one of the two panels.
            IsNormalVisible = !value;
        }
    }

    public bool IsNormalVisible
    {
        get => _isNormalVisible;
        set => SetProperty(ref _isNormalVisible, value);
    }

    public ICommand ActivateCommand { get; }

    public ICommand ForceActivateCommand { get; }

    public ICommand CancelReplaceCommand { get; }

    public ActivationViewModel(ICentralServerApiService centralApi, DataDatabaseService dataDb, LogService log)
    {
        _centralApi = centralApi;
        _dataDb = dataDb;
        _log = log;

        ActivateCommand = new RelayCommand(async () => await ActivateAsync(false), () => !IsLoading);
        // Same path as ActivateCommand but with forceReplace true; the replace confirmation uses
        // it.
        ForceActivateCommand = new RelayCommand(async () => await ActivateAsync(true), () => !IsLoading);
        // Cancelling hides the confirmation, which shows the normal panel again, and clears the
        // warning text.
        CancelReplaceCommand = new RelayCommand(() =>
        {
            IsReplaceConfirmVisible = false;
            ErrorMessage = string.Empty;
        });
    }

    /// <summary>
    /// Returns the same task on every call; it completes only after an activated or already_active
    /// answer.
    /// </summary>
    public Task WaitForCompletionAsync() => _completed.Task;

    private async Task ActivateAsync(bool forceReplace)
    {
        // A null Code counts as empty; whitespace-only input such as "   " trims to length 0 and
        // is rejected before any server call.
        var code = (Code ?? string.Empty).Trim();
        if (code.Length == 0)
        {
            ErrorMessage = "설치·로그인 코드를 입력해 주세요.";
            return;
        }

        ErrorMessage = string.Empty;
        IsLoading = true;
        // The same fingerprint is sent to the server and saved, so the stored info holds the value
        // the server received.
        var fingerprint = DeviceFingerprint.Get();
        _log.Info($"활성화 시도 — forceReplace={forceReplace}, 지문재료={DeviceFingerprint.LastSourceInfo}");
        var result = await _centralApi.ActivateAsync(code, ThisAppType, fingerprint, forceReplace);
        IsLoading = false;

        // A null result is treated as no connection; status strings are read only after this
        // check.
        if (result is null)
        {
            ErrorMessage = "인터넷에 연결되어 있지 않거나 서버에 접속할 수 없습니다.\n연결을 확인한 뒤 다시 시도해 주세요.";
            _log.Info("활성화 실패 — 중앙 서버 연결 불가");
            return;
        }

        _log.Info($"활성화 응답 — status={result.Status}");

        switch (result.Status)
        {
            case "activated":
            case "already_active":
                // A failed save is only logged, and activation still completes for this run.
                if (!ActivationStore.Save(new ActivationInfo(
                        ThisAppType, fingerprint, result.AcademyId, result.AcademyName, DateTime.Now,
                        SourceCode: code)))
                    _log.Error("activation.json 저장 실패 — 다음 실행 시 코드를 다시 묻게 됨", null);
                // 홈앱에 쓸 학생 계정 준비 — 로그인 화면에서 같은 코드가 거부되지 않도록.
                try
                {
                    // A blank StudentRef falls back to the name 학생.
                    var studentName = string.IsNullOrWhiteSpace(result.StudentRef) ? "학생" : result.StudentRef;
                    await _dataDb.InsertTestStudentAsync(code, studentName);
                    _log.Info($"홈 학생 계정 준비 완료 — 이름={studentName}");
                }
                catch (Exception ex)
                {
                    _log.Error("홈 학생 계정 생성 실패 — 로그인 화면에서 코드가 거부될 수 있음", ex);
                }
                IsReplaceConfirmVisible = false;
                _log.Info($"활성화 완료 — 학원={result.AcademyName ?? "(미상)"}");
                // TrySetResult, unlike SetResult, lets a second successful activation run without
                // throwing.
                _completed.TrySetResult();
                break;
            case "replace_required":
                IsReplaceConfirmVisible = true;
                ErrorMessage = "이 코드는 이미 다른 PC 에서 사용 중입니다.\n이 PC 로 옮기면 기존 PC 에서는 사용할 수 없게 됩니다.";
                break;
            case "invalid_code":
                ErrorMessage = "설치·로그인 코드가 올바르지 않습니다. 다시 확인해 주세요.";
                break;
            case "consumed":
                ErrorMessage = "이미 사용된 코드입니다. 선생님께 새 코드를 요청해 주세요.";
                break;
            case "revoked":
                ErrorMessage = "사용이 중지된 코드입니다. 선생님께 문의해 주세요.";
                break;
            case "academy_inactive":
                ErrorMessage = "학원 계약이 종료되어 사용할 수 없습니다. 선생님께 문의해 주세요.";
                break;
            case "type_mismatch":
                ErrorMessage = "이 코드는 다른 프로그램용입니다. 받으신 코드를 다시 확인해 주세요.";
                break;
            default:
                // Unknown statuses show the server's Message when it has text; otherwise they show
                // the generic failure text.
                ErrorMessage = string.IsNullOrWhiteSpace(result.Message)
                    ? "활성화에 실패했습니다. 선생님께 문의해 주세요."
                    : result.Message;
                break;
        }
    }
}
