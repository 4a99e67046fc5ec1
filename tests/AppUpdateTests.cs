using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Odyssey.WPF.Common.Services.System;
using static Odyssey.WPF.Home.Tests.TestServices;

namespace Odyssey.WPF.Home.Tests;

public class AppUpdateTests
{
    [Fact]
    public async Task App_update_status_follows_the_served_versions()
    {
        // Same call as UpdateService, so both see the version under the test runner.
        var current = Assembly.GetEntryAssembly()!.GetName().Version!;
        // One major version above current, so it is newer than any current minor or build.
        var newer = new Version(current.Major + 1, 0).ToString();

        Assert.Equal(AppUpdateStatus.RequiredFailed, await CheckAsync("--minimum", newer, "--latest", newer));
        // 0.0.1 is below any real version, so only latest decides.
        Assert.Equal(AppUpdateStatus.OptionalFailed, await CheckAsync("--minimum", "0.0.1", "--latest", newer));
        // A latest equal to current is not newer, so the result is UpToDate.
        Assert.Equal(AppUpdateStatus.UpToDate, await CheckAsync("--minimum", "0.0.1", "--latest", current.ToString()));
        var offline = await BuildAsync(await StoppedServerUrlAsync());
        Assert.Equal(AppUpdateStatus.CheckFailed, await offline.GetRequiredService<UpdateService>().CheckAppUpdateAsync("home"));
    }

    private static async Task<AppUpdateStatus> CheckAsync(params string[] args)
    {
        await using var server = await StartServerAsync(args);
        var services = await BuildAsync(UrlOf(server));
        return await services.GetRequiredService<UpdateService>().CheckAppUpdateAsync("home");
    }
}
