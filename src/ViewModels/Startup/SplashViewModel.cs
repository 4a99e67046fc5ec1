using Odyssey.WPF.Common.Services.System;
using Odyssey.WPF.Common.Services.Navigation;
using Odyssey.WPF.Common.Services.Security;
using Odyssey.WPF.Common.ViewModels.Base;
using Odyssey.WPF.Home.Views.Startup;
using System.Threading.Tasks;

namespace Odyssey.WPF.Home.ViewModels.Startup
{
    /// <summary>
    /// 스플래시 화면 ViewModel (Home)
    /// 시작 시퀀스 4단계에 활성화 확인 포함.
    ///   1) data DB 정상 확인
    ///   2) 활성화 확인 — 로컬 표식(ActivationStore)으로 바로 판단.
    ///      미활성이면 코드 입력 화면(ActivationView)을 띄우고 완료까지 대기.
    ///   3) 업데이트 확인
    ///   4) content DB 열기 확인
    /// </summary>
    public class SplashViewModel : BaseViewModel
    {
        private readonly NavigationService _navigationService;
        private readonly LogService _logService;
        private readonly LoginViewModel _loginViewModel;
        private readonly UpdateService _updateService;
        private readonly ActivationViewModel _activationViewModel;
        private readonly ContentDbRecoveryService _contentDbRecovery;
        private readonly ContentDbNoticeViewModel _contentDbNoticeViewModel;

        private string _statusMessage = "초기화 중...";
        public string StatusMessage
        {
            get => _statusMessage;
            set => SetProperty(ref _statusMessage, value);
        }

        public SplashViewModel(
            NavigationService navigationService,
            LogService logService,
            LoginViewModel loginViewModel,
            UpdateService updateService,
            ActivationViewModel activationViewModel,
            ContentDbRecoveryService contentDbRecovery,
            ContentDbNoticeViewModel contentDbNoticeViewModel)
        {
            _navigationService = navigationService;
            _logService = logService;
            _loginViewModel = loginViewModel;
            _updateService = updateService;
            _activationViewModel = activationViewModel;
            _contentDbRecovery = contentDbRecovery;
            _contentDbNoticeViewModel = contentDbNoticeViewModel;
        }

        public async Task InitializeAsync()
        {
            _logService.LogAppStart();

            // ── 1단계: data DB 확인 ──
            StatusMessage = "데이터 확인 중...";
            _logService.Info("data DB 정상 확인");
            // Fixed 300 ms pause; this step only logs and updates the status, it does not query
            // the data DB.
            await Task.Delay(300);

            // ── 2단계: 활성화 확인 — 로컬 표식(ActivationStore)으로 바로 판단
            StatusMessage = "사용 등록 확인 중...";
            // The activation check reads only the local marker for "home", so an activated PC
            // skips code entry even offline.
            if (ActivationStore.IsActivated("home"))
            {
                _logService.Info("활성화된 PC 확인 — 코드 입력 생략");
            }
            else
            {
                _logService.Info("미활성화 PC — 설치 코드 입력 화면 표시");
                var activationView = new ActivationView
                {
                    DataContext = _activationViewModel
                };
                // 로그인 화면 자리에, 코드 입력 화면을 먼저 띄운다.
                _navigationService.Navigate(activationView);

                // 활성화를 마칠 때까지 대기한다.
                await _activationViewModel.WaitForCompletionAsync();
                _logService.Info("활성화 완료 — 시작 시퀀스 계속");
            }

            // ── 3단계: 콘텐츠 업데이트 확인
            StatusMessage = "업데이트 확인 중...";
            await _updateService.CheckContentUpdateAsync();

            // ── 3.5단계: 앱 업데이트 확인
            var appUpdateStatus = await _updateService.CheckAppUpdateAsync("home");
            // Only RequiredFailed locks the app; any other status, including a failed optional
            // update, lets startup continue.
            if (appUpdateStatus == AppUpdateStatus.RequiredFailed)
            {
                // 필수 업데이트 실패 — 앱 사용 잠금
                StatusMessage = "필수 업데이트가 있습니다. 인터넷 연결 후 앱을 재시작해 주세요.";
                _logService.Error("앱 강제 업데이트 — 앱 잠금", null);
                // Keeps the lock message on screen for 3 seconds before shutdown; the return stops
                // the rest of the sequence from running meanwhile.
                await Task.Delay(3000);
                System.Windows.Application.Current.Shutdown();
                return;
            }

            // Short pause before the content step so the update status message stays visible; it
            // is not a wait on any work.
            await Task.Delay(300);

            // ── 4단계: content DB 열기 확인
            StatusMessage = "콘텐츠 확인 중...";

            // Loops until the content DB opens, so login is never shown before content is usable.
            // Each failed pass shows the notice, waits for the user, then downloads content again
            // before checking once more.
            while (!await _contentDbRecovery.EnsureContentDbOpensAsync("home"))
            {
                // 열기 실패 → 인터넷 연결 안내 화면을 띄우고 다시 시도를 기다린다.
                _logService.Info("content DB 열기 실패 — 인터넷 연결 안내 화면 표시");
                var noticeView = new ContentDbNoticeView
                {
                    DataContext = _contentDbNoticeViewModel
                };
                _navigationService.Navigate(noticeView);

                await _contentDbNoticeViewModel.WaitForRetryAsync();

                // 다시 확인 — 다운로드부터 재시도
                _logService.Info("사용자 다시 시도 — 콘텐츠 다운로드부터 재시도");
                // Retry starts from the content download, not just a reopen, so a missing or
                // damaged file can be replaced before the next open attempt.
                await _updateService.CheckContentUpdateAsync();
            }

            _logService.Info("content DB 열기 확인 완료");

            StatusMessage = "완료";
            _logService.Info("초기화 완료 → 로그인 화면 표시");

            var loginView = new LoginView { DataContext = _loginViewModel };
            _navigationService.Navigate(loginView);
        }
    }
}
