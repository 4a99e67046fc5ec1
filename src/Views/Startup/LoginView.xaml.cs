/*
 * Code-behind for the login screen; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace Odyssey.WPF.Home.Views.Startup;

public partial class LoginView : UserControl
{
    public LoginView()
    {
        InitializeComponent();
    }
}
