using Microsoft.Extensions.DependencyInjection;
using Odyssey.WPF.Common.Services.Security;
using Odyssey.WPF.Home.ViewModels.Startup;
using static Odyssey.WPF.Home.Tests.TestServices;

namespace Odyssey.WPF.Home.Tests;

public class ActivationTests
{
    [Fact]
    public async Task Activation_is_refused_by_the_stand_in_and_needs_a_server()
    {
        await using var server = await StartServerAsync();
        var activation = (await BuildAsync(UrlOf(server))).GetRequiredService<ActivationViewModel>();

        activation.ActivateCommand.Execute(null);
        // An empty code is refused before any request, so no wait is needed.
        Assert.Equal("설치·로그인 코드를 입력해 주세요.", activation.ErrorMessage);

        activation.Code = "ODY-1234-ABCD";
        activation.ActivateCommand.Execute(null);
        await UntilAsync(() => activation.ErrorMessage.Length > 0);
        Assert.Equal("설치·로그인 코드가 올바르지 않습니다. 다시 확인해 주세요.", activation.ErrorMessage);
        Assert.False(activation.IsLoading);
        // A refusal leaves the wait for completed activation open.
        Assert.False(activation.WaitForCompletionAsync().IsCompleted);
        // ActivationStore reads the per-user folder, not this test's data folder.
        Assert.False(ActivationStore.IsActivated("home"));

        // Nothing answers there, so the request fails and the offline message replaces the
        // refusal.
        var offline = (await BuildAsync(await StoppedServerUrlAsync())).GetRequiredService<ActivationViewModel>();
        offline.Code = "ODY-1234-ABCD";
        offline.ActivateCommand.Execute(null);
        await UntilAsync(() => offline.ErrorMessage.Length > 0);
        Assert.StartsWith("인터넷에 연결되어 있지 않거나 서버에 접속할 수 없습니다.", offline.ErrorMessage);
        Assert.False(offline.IsLoading);
    }
}
