using Microsoft.Extensions.DependencyInjection;
using Odyssey.WPF.Common.Services.App;
using Odyssey.WPF.Common.Services.Security;
using Odyssey.WPF.Common.Services.System;
using Odyssey.WPF.Home.ViewModels.Startup;
using static Odyssey.WPF.Home.Tests.TestServices;

namespace Odyssey.WPF.Home.Tests;

public class StartupTests
{
    [Fact]
    public async Task Container_builds_the_splash_screen_over_a_ready_data_folder()
    {
        // BuildAsync has already run InitializeAsync, which creates data.db.
        var services = await BuildAsync(await StoppedServerUrlAsync());

        Assert.Equal("초기화 중...", services.GetRequiredService<SplashViewModel>().StatusMessage);
        services.GetRequiredService<LogService>().LogAppStart();
        var folder = services.GetRequiredService<AppPaths>().LocalFolder;
        Assert.True(File.Exists(Path.Combine(folder, "data.db")));
        // Single holds because the fresh temp folder has only the one log file just written.
        Assert.Contains("앱 시작", File.ReadAllText(Directory.GetFiles(Path.Combine(folder, "logs")).Single()));
        // Nothing here activates a PC, so the splash sequence would show the activation screen.
        Assert.False(ActivationStore.IsActivated("home"));
    }
}
