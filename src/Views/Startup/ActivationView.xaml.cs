/*
 * Code-behind for the activation screen; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace Odyssey.WPF.Home.Views.Startup;

public partial class ActivationView : UserControl
{
    public ActivationView()
    {
        InitializeComponent();
    }
}
