using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Odyssey.WPF.Common.Services.App;
using Odyssey.WPF.Common.Services.Database;
using Odyssey.WPF.Common.Services.Navigation;
using Odyssey.WPF.Common.Services.Network;
using Odyssey.WPF.Common.Services.System;

namespace Odyssey.WPF.Common.Extensions;

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Registers the shared services; the local folder is DataFolder, or
    /// %LocalAppData%\Odyssey\&lt;appType&gt; when that is blank.
    /// </summary>
    public static IServiceCollection AddCommonInfrastructure(this IServiceCollection services, string appType)
    {
        // Runs on first resolution, so IConfiguration must already be registered. Example: appType
        // "home" with a blank DataFolder gives %LocalAppData%\Odyssey\home.
        services.AddSingleton(provider =>
        {
            var folder = provider.GetRequiredService<IConfiguration>()["DataFolder"];
            return new AppPaths(appType, string.IsNullOrWhiteSpace(folder)
                ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Odyssey", appType)
                : folder);
        });
        // One client is shared by every singleton that takes HttpClient. A missing
        // CentralServer:BaseUrl throws on first resolution. Relative paths such as "api/content"
        // resolve against this base.
        services.AddSingleton(provider => new HttpClient
        {
            BaseAddress = new Uri(provider.GetRequiredService<IConfiguration>()["CentralServer:BaseUrl"]!),
        });
        services.AddSingleton<LogService>();
        services.AddSingleton<SessionService>();
        services.AddSingleton<DataDatabaseService>();
        services.AddSingleton<NavigationService>();
        services.AddSingleton<UpdateService>();
        services.AddSingleton<ICentralServerApiService, CentralServerApiService>();
        return services;
    }
}
