using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Odyssey.WPF.Common.ViewModels.Base;

public abstract class BaseViewModel : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Raises PropertyChanged only when the value really changes.
    /// </summary>
    protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string? name = null)
    {
        // Default equality: a new object of a class without an Equals override always counts as a
        // change.
        if (EqualityComparer<T>.Default.Equals(field, value))
            return false;

        field = value;
        // name comes from CallerMemberName, so call this from inside the property's own setter.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        return true;
    }
}
