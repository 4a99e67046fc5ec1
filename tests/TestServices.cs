using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Odyssey.WPF.Common.Extensions;
using Odyssey.WPF.Common.Services.Auth;
using Odyssey.WPF.Common.Services.Database;
using Odyssey.WPF.Common.Services.Security;
using Odyssey.WPF.Home.Services.Auth;
using Odyssey.WPF.Home.ViewModels.Startup;

namespace Odyssey.WPF.Home.Tests;

/// <summary>
/// Builds the services as App.RegisterServices and OnStartup do (App and MainWindow are WPF
/// types), and starts the central server's stand-in on a free loopback port.
/// </summary>
internal static class TestServices
{
    public static async Task<ServiceProvider> BuildAsync(string serverUrl, string? dataFolder = null)
    {
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["DataFolder"] = dataFolder ?? Directory.CreateTempSubdirectory().FullName,
            ["CentralServer:BaseUrl"] = serverUrl,
        }).Build();
        var services = new ServiceCollection().AddSingleton<IConfiguration>(configuration);
        services.AddCommonInfrastructure("home");
        services.AddSingleton<SplashViewModel>();
        services.AddSingleton<ContentDbRecoveryService>();
        services.AddSingleton<ContentDbNoticeViewModel>();
        services.AddSingleton<ActivationViewModel>();
        services.AddSingleton<LoginViewModel>();
        services.AddSingleton<IAuthService, AuthServiceWithoutLocation>();
        var provider = services.BuildServiceProvider();
        await provider.GetRequiredService<DataDatabaseService>().InitializeAsync();
        return provider;
    }

    public static async Task<WebApplication> StartServerAsync(params string[] args)
    {
        var server = CentralServerStub.Build([.. args, "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default", "Warning"]);
        await server.StartAsync();
        return server;
    }

    public static string UrlOf(WebApplication server) => server.Urls.Single();

    /// <summary>
    /// The address of a stand-in that has stopped, where nothing answers.
    /// </summary>
    public static async Task<string> StoppedServerUrlAsync()
    {
        await using var server = await StartServerAsync();
        var url = UrlOf(server);
        await server.StopAsync();
        return url;
    }

    /// <summary>
    /// Commands run async void: waits for the view model's own change.
    /// </summary>
    public static async Task UntilAsync(Func<bool> condition)
    {
        var deadline = DateTime.UtcNow.AddSeconds(15);
        while (!condition())
        {
            Assert.True(DateTime.UtcNow < deadline, "timed out waiting for the view model");
            await Task.Delay(20);
        }
    }
}
