/*
 * Splash screen code-behind; App sets its DataContext to SplashViewModel.
 */
using System.Windows.Controls;

namespace Odyssey.WPF.Home.Views.Startup;

public partial class SplashView : UserControl
{
    public SplashView()
    {
        InitializeComponent();
    }
}
