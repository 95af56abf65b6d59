/*
 * Contract for binding a command and its parameter to a component, with a way to re-raise
 * CanExecuteChanged.
 */
using System;
using System.Windows.Input;

namespace QUARATOR.Controls.Xaml
{
    public interface ICommandBinder
    {
        event EventHandler CanExecuteChanged;
        void RaiseCanExecuteChanged();
        void Bind(ICommand commnd, object commandParameter, object component);
        Type SourceType { get; }
    }
}
