/*
 * Starts the home app. It builds a generic host from the appsettings.json beside the executable,
 * registers services and starts the host. Then it attaches global exception handlers that log
 * through the host's LogService. After the data database is initialized, it shows the main window,
 * places the splash view in it through NavigationService, and awaits the splash view model's
 * initialization. Every registration made here is a singleton, and OnExit stops and disposes the
 * same host.
 */
using System.Windows;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Odyssey.WPF.Common.Extensions;
using Odyssey.WPF.Common.Services.App;
using Odyssey.WPF.Common.Services.Auth;
using Odyssey.WPF.Common.Services.Database;
using Odyssey.WPF.Common.Services.Navigation;
using Odyssey.WPF.Common.Services.Security;
using Odyssey.WPF.Common.Services.System;
using Odyssey.WPF.Home.Services.Auth;
using Odyssey.WPF.Home.ViewModels.Startup;
using Odyssey.WPF.Home.Views.Startup;

namespace Odyssey.WPF.Home;

public partial class App : Application
{
    private IHost? _host;

    protected override async void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        _host = Host.CreateDefaultBuilder()
            .ConfigureAppConfiguration((_, config) =>
            {
                config.SetBasePath(AppContext.BaseDirectory);
                // optional: false makes building the host throw when the file is absent, so
                // startup cannot go on without it.
                config.AddJsonFile("appsettings.json", optional: false, reloadOnChange: false);
            })
            .ConfigureServices(RegisterServices)
            .Build();

        await _host.StartAsync();

        // The handlers are attached only after the host has started, because each one resolves
        // LogService from _host.
        DispatcherUnhandledException += OnDispatcherUnhandledException;
        AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
        TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;

        var dataDatabaseService = _host.Services.GetRequiredService<DataDatabaseService>();
        // The data database is initialized before the main window or splash view is created.
        await dataDatabaseService.InitializeAsync();

        // Resolving MainWindow runs its constructor, which binds NavigationService to the window's
        // content area; the Navigate call below depends on that binding.
        var mainWindow = _host.Services.GetRequiredService<MainWindow>();
        mainWindow.Show();

        var navigationService = _host.Services.GetRequiredService<NavigationService>();
        var splashViewModel = _host.Services.GetRequiredService<SplashViewModel>();
        var splashView = new SplashView { DataContext = splashViewModel };
        navigationService.Navigate(splashView);

        await splashViewModel.InitializeAsync();
    }

    private void OnDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
    {
        var log = _host!.Services.GetRequiredService<LogService>();
        log.Error("UI 스레드 오류", e.Exception);
        MessageBox.Show(
            "오류가 발생했습니다. 선생님께 문의해 주세요.",
            "Odyssey English",
            MessageBoxButton.OK,
            MessageBoxImage.Error);
        // Marking the exception as handled keeps the dispatcher running after the message box
        // instead of ending the app.
        e.Handled = true;
    }

    private void OnUnhandledException(object sender, System.UnhandledExceptionEventArgs e)
    {
        var log = _host!.Services.GetRequiredService<LogService>();
        // ExceptionObject need not be an Exception; when it is not, the as-cast passes null to the
        // logger.
        log.Error("백그라운드 스레드 오류", e.ExceptionObject as Exception);
    }

    private void OnUnobservedTaskException(object? sender, System.Threading.Tasks.UnobservedTaskExceptionEventArgs e)
    {
        var log = _host!.Services.GetRequiredService<LogService>();
        log.Error("Task 오류", e.Exception);
        // SetObserved marks the task's exception as handled once it has been logged.
        e.SetObserved();
    }

    private static void RegisterServices(IServiceCollection services)
    {
        services.AddCommonInfrastructure("home");
        services.AddSingleton<SplashViewModel>();
        services.AddSingleton<ContentDbRecoveryService>();
        services.AddSingleton<ContentDbNoticeViewModel>();
        services.AddSingleton<ActivationViewModel>();
        services.AddSingleton<LoginViewModel>();
        services.AddSingleton<MainWindow>();
        // IAuthService resolves to AuthServiceWithoutLocation, which is what LoginViewModel
        // receives.
        services.AddSingleton<IAuthService, AuthServiceWithoutLocation>();
    }

    /// <summary>
    /// Waits for the host to stop, because the dispatcher shuts down as soon as OnExit returns;
    /// base.OnExit runs only after the host has stopped and been disposed.
    /// </summary>
    protected override void OnExit(ExitEventArgs e)
    {
        _host!.StopAsync().GetAwaiter().GetResult();
        _host.Dispose();

        base.OnExit(e);
    }
}
