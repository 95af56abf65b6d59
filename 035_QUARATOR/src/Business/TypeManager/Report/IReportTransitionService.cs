/*
 * Holds a report together with its selected items, its parameter values and its collection view,
 * and offers the report's transition commands, its context menu items, a close hook, command
 * validation and a way to attach a view model.
 */
namespace QUARATOR.Business.TypeManager.Report
{
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Input;

    using QUARATOR.Core;
    using QUARATOR.ViewModel.Core;

    public interface IReportTransitionService
    {
        IReport Report { get; set; }
        IList SelectedItems { get; set; }
        IEnumerable<ICheckedNamedValue> CollectionParameters { get; set; }
        ICollectionView CollectionView { get; set; }

        System.Collections.ObjectModel.ObservableCollection<IViewModelMenuItem> GetReportTransitionsContextMenuItems();

        /// <summary>
        /// There are two commands for each transition kind, to an operation or to a report, and one
        /// of each pair is the toolbar variant.
        /// </summary>
        ICommand Report2OperationTransitionCommand { get; }
        ICommand Report2OperationTransitionToolbarCommand { get; }
        ICommand Report2ReportTransitionCommand { get; }
        ICommand Report2ReportTransitionToolbarCommand { get; }

        void OnClose();
        void ValidateCommands();
        void SetViewModel(IViewModel viewModel);
    }
}
