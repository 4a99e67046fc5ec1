/*
 * Notice screen whose retry button passes each click to ContentDbNoticeViewModel.RequestRetry.
 */
using System.Windows;
using System.Windows.Controls;
using Odyssey.WPF.Home.ViewModels.Startup;

namespace Odyssey.WPF.Home.Views.Startup;

public partial class ContentDbNoticeView : UserControl
{
    public ContentDbNoticeView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The as-cast makes the click do nothing unless DataContext is a ContentDbNoticeViewModel.
    /// </summary>
    private void RetryButton_Click(object sender, RoutedEventArgs e)
    {
        (DataContext as ContentDbNoticeViewModel)?.RequestRetry();
    }
}
