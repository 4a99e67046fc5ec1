using Microsoft.Extensions.DependencyInjection;
using Odyssey.WPF.Common.Models.Domain;
using Odyssey.WPF.Common.Services.App;
using Odyssey.WPF.Common.Services.Auth;
using Odyssey.WPF.Common.Services.Database;
using Odyssey.WPF.Home.ViewModels.Startup;
using static Odyssey.WPF.Home.Tests.TestServices;

namespace Odyssey.WPF.Home.Tests;

public class LoginTests
{
    [Fact]
    public async Task Login_accepts_only_a_code_whose_student_exists()
    {
        // A stopped server is enough: login reads only the local data.db.
        var services = await BuildAsync(await StoppedServerUrlAsync());
        var login = services.GetRequiredService<LoginViewModel>();

        // A code of only spaces counts as empty and is refused without any wait.
        login.Code = "  ";
        login.LoginCommand.Execute(null);
        Assert.StartsWith("선생님께 받으신 설치·로그인 코드를 입력해 주세요.", login.ErrorMessage);

        login.Code = "ODY-0000-0000";
        login.LoginCommand.Execute(null);
        // Also waits for loading to end, so the message checked is the final one.
        await UntilAsync(() => !login.IsLoading && login.ErrorMessage.Length > 0);
        // The fresh database holds no students, so this code is reported as unregistered.
        Assert.Equal("등록되지 않은 코드입니다.", login.ErrorMessage);

        // Activation creates the student's account the same way.
        await services.GetRequiredService<DataDatabaseService>().InsertTestStudentAsync("ODY-1234-ABCD", "학생");
        // Surrounding spaces are dropped before lookup; the student is stored under the bare code.
        login.Code = " ODY-1234-ABCD ";
        login.LoginCommand.Execute(null);
        await UntilAsync(() => !login.IsLoading && login.NoticeMessage.Length > 0);
        Assert.Equal("로그인 성공 — 학습 화면은 준비 중입니다.", login.NoticeMessage);
        Assert.Empty(login.ErrorMessage);
        var session = services.GetRequiredService<SessionService>();
        Assert.Equal(new StudentInfo("ODY-1234-ABCD", "학생"), session.Student);
        Assert.Equal("student", session.Role);
    }

    [Fact]
    public async Task Logout_ends_the_session()
    {
        var services = await BuildAsync(await StoppedServerUrlAsync());
        await services.GetRequiredService<DataDatabaseService>().InsertTestStudentAsync("ODY-1234-ABCD", "학생");
        var auth = services.GetRequiredService<IAuthService>();
        var session = services.GetRequiredService<SessionService>();

        // Calling IAuthService directly also fills SessionService.
        Assert.True((await auth.LoginAsync("ODY-1234-ABCD")).Success);
        Assert.Equal("ODY-1234-ABCD", session.Code);
        await auth.LogoutAsync();

        Assert.Null(session.Code);
        Assert.Null(session.Student);
    }
}
