/*
 * Grid screen model with commands for moving to other screens, plus OK and close commands and a
 * context menu. The report-to-operation and report-to-report transitions each have a separate
 * toolbar command.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace QUARATOR.ViewModel.Core
{
    public interface IDataGridViewModel : IViewModel
    {
        ICommand ConstructorTransitionCommand { get; }
        ICommand SimpleTransitionCommand { get; }
        ICommand Report2OperationTransitionCommand { get; }
        ICommand Report2OperationTransitionToolbarCommand { get; }
        ICommand Report2ReportTransitionCommand { get; }
        ICommand Report2ReportTransitionToolbarCommand { get; }
        ICommand OkCommand { get; }
        /// <summary>
        /// This repeats CloseCommand from IViewModel and hides it, so one public property in an
        /// implementing class serves both.
        /// </summary>
        ICommand CloseCommand { get; }
        /// <summary>
        /// Items are typed as object, so the menu can hold entries of any type.
        /// </summary>
        ObservableCollection<object> ContextMenu { get; }
        void ReSetContextMenu();
    }
}
