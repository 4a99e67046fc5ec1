using System.Windows.Controls;

namespace Odyssey.WPF.Common.Services.Navigation;

/// <summary>
/// 메인 창의 ContentPresenter 에 화면을 띄운다 — Initialize 이후에만 Navigate 할 수 있다.
/// </summary>
public class NavigationService
{
    private ContentPresenter? _host;

    public void Initialize(ContentPresenter host) => _host = host;

    public void Navigate(object view) => _host!.Content = view;
}
