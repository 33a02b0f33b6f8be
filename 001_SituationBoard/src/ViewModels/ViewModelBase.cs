/*
 * Base class for view models: it raises PropertyChanged for bindings and offers an empty Dispose
 * that subclasses override to detach event handlers.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SituationBoard.ViewModels;

public class ViewModelBase : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// CallerMemberName fills in the calling property's name when none is passed.
    /// </summary>
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null!)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    protected virtual void Dispose()
    {
    }
}
