/*
 * Main window that, while it is being constructed, hands its MainContent element to the shared
 * NavigationService, so later Navigate calls show views inside it; it opens as a resizable
 * 1280×800 window.
 */
using System.Windows;
using Odyssey.WPF.Common.Services.Navigation;

namespace Odyssey.WPF.Home;

public partial class MainWindow : Window
{
    private readonly NavigationService _navigationService;

    public MainWindow(NavigationService navigationService)
    {
        InitializeComponent();

        _navigationService = navigationService;
        _navigationService.Initialize(MainContent);

        WindowState = WindowState.Normal;
        WindowStyle = WindowStyle.SingleBorderWindow;
        ResizeMode = ResizeMode.CanResize;

        Width = 1280;
        Height = 800;
    }
}
