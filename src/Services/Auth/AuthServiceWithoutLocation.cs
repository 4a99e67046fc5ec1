using Odyssey.WPF.Common.Models.Domain;
using Odyssey.WPF.Common.Services.App;
using Odyssey.WPF.Common.Services.Auth;
using Odyssey.WPF.Common.Services.Database;
using System.Threading.Tasks;

namespace Odyssey.WPF.Home.Services.Auth
{
    /// <summary>
    /// Home 전용 인증 서비스 — 위치 인증 없이 동작한다.
    ///
    /// `VerifyLocationAsync`는 항상 true를 반환하고, 위치 의존성은 생성자에
    /// 두지 않는다. 로그인은 학생 코드 조회, 로그아웃은 세션 종료로 처리한다.
    /// </summary>
    public class AuthServiceWithoutLocation : IAuthService
    {
        private readonly SessionService _sessionService;
        private readonly DataDatabaseService _dataService;

        public AuthServiceWithoutLocation(SessionService sessionService, DataDatabaseService dataService)
        {
            _sessionService = sessionService;
            _dataService = dataService;
        }

        public async Task<LoginResult> LoginAsync(string code)
        {
            // Rejects null, empty or whitespace-only codes before any database lookup.
            if (string.IsNullOrWhiteSpace(code))
            {
                return LoginResult.Fail("코드를 입력해 주세요.");
            }

            // 학생 조회
            StudentInfo? student = await _dataService.GetStudentByCodeAsync(code);

            if (student == null)
            {
                return LoginResult.Fail("등록되지 않은 코드입니다.");
            }

            // The session is keyed by the stored StudentCode rather than the typed text, and the
            // role is always "student".
            _sessionService.Login(student.StudentCode, "student", student);
            return LoginResult.Ok("student", student);
        }

        /// <summary>
        /// Home은 위치 확인을 하지 않으므로 항상 true.
        /// </summary>
        public Task<bool> VerifyLocationAsync()
        {
            // Always succeeds with no work, so callers that require a location check never block
            // login in this edition.
            return Task.FromResult(true);
        }

        public Task LogoutAsync()
        {
            // Logout only ends the session and completes synchronously.
            _sessionService.Logout();
            return Task.CompletedTask;
        }
    }
}
