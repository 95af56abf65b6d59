/*
 * Main window model that exposes a command to run operations, the observable main menu and a
 * window menu. It also has read-only status texts for the operating date, user, SQL trace and
 * department.
 */
using System.Windows.Input;
using System.Collections.ObjectModel;

using QUARATOR.ViewModel.Core;

namespace QUARATOR.ViewModel.Application
{
    public interface IShellViewModel : IViewModel
    {
        ICommand ExecuteOperationCommand { get; }

        ObservableCollection<IViewModelMenuItem> MainMenu { get; }

        IViewModelMenuItem WindowMenu { get; }

        string OperDateText { get; }

        string UserName { get; }

        string SQLTraceText { get; }

        string DepartmentName { get; }

    }
}
