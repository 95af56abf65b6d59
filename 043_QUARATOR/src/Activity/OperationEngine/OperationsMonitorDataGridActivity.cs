/*
 * Shows a report grid with a Windows Forms grid embedded in the WPF view, together with operation
 * events. On start it fills in a default report name if none was given, resets the filter
 * behaviour to zero and registers an operation event subscriber, then runs the base start. The
 * view model is an OperationsMonitorViewModel built from the report and SQL collection. Building
 * the view places a WinForms grid bound to that same collection inside the element named
 * "containerGrid", then wires it up with the key handler and filter settings.
 */
using System;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager.DataFormatting;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Core;
using QUARATOR.Controls.Xaml;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Windows.Controls;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.View.OperationEngine;
using QUARATOR.Activity.Core;
using System.Windows;
using QUARATOR.ViewModel.OperationEngine;
using QUARATOR.Common;
using QUARATOR.BusinessProxy.WCF.TypeManager;
using System.Windows.Input;
using QUARATOR.ViewModel;
using QUARATOR.Business.TypeManager.Scale;
using QUARATOR.Protocol.Core;

namespace QUARATOR.Activity.OperationEngine
{
	/// <summary>
    /// Мониторинг выполнения дочерних операций
	/// </summary>
	public class OperationsMonitorDataGridActivity : DataGridActivity
	{
		/// <summary>
		/// инициализация нового экземпляра класса OperationsMonitorDataGridActivity
		/// </summary>
		/// <param name="scriptState"></param>
		public OperationsMonitorDataGridActivity(IScriptState scriptState)
			: base(scriptState)
		{ }

        /// <summary>
        /// получение представления
        /// </summary>
        /// <returns></returns>
		protected override IView OnGetView()
		{
            IView retVal = base.OnGetView();
            FrameworkElement frameworkElement = retVal as FrameworkElement;
            if (frameworkElement != null)
            {
                // FindLogicalNode searches the logical tree by name. If the base view has no
                // element called "containerGrid", or that element is not a Grid, the view is
                // returned with no embedded grid.
                Grid grid = LogicalTreeHelper.FindLogicalNode(frameworkElement, "containerGrid") as Grid;
                if (grid != null)
                {                    
                    // WindowsFormsHost lets a Windows Forms control sit inside the WPF grid. The
                    // host is placed in the grid first, and then given the control.
                    WindowsFormsHost formHost = new WindowsFormsHost();
                    grid.Children.Add(formHost);
                    RDataGridView _gridForm = new RDataGridView();
                    formHost.Child = _gridForm;
                    // This is the same SqlCollection that OnGetViewModel handed to the view model,
                    // so the view model and the hosted grid read the same rows.
                    _gridForm.ItemsSource = SqlCollection;
                    _gridForm.CreateColumns(_tableForm as RReportTableForm);
                    InitWinFormGrid(Report,
                      SqlCollection,
                      Report_Parameters,
                      FilterCollectionBehavior,
                      _gridForm,
                      dataGridViewModel,
                      new System.Windows.Input.KeyEventHandler(gridForm_KeyDown),
                      _InsertFilterInTable);
                }
            }
            return retVal;
		}

        /// <summary>
        /// получение визуальной модели
        /// </summary>
        /// <returns></returns>
        protected override ViewModel.Core.IViewModel OnGetViewModel()
        {
            // The view model constructor receives SqlCollection and Report as they are at this
            // moment, so both must be set up first.
            SetReportAndCollection();
            
            // OnGetView later passes this same field to InitWinFormGrid.
            dataGridViewModel = new OperationsMonitorViewModel(this, String.Empty, SqlCollection, Report);

            return base.OnGetViewModel();
        }

        /// <summary>
        /// инициализация этапа
        /// </summary>
        /// <param name="parameters"></param>
		protected override void OnStarting(IActivityParameters parameters)
		{
			if (ReportName == null)
			{
				ReportName = new StringWrapper();
			}
			// The default name is used only when no value was supplied, that is when the wrapper
			// was null or its value is null.
			if (ReportName.IsNull)
			{
				ReportName.Value = "opermoniadmin";
			}            
            if (FilterBehavior == null)
            {
                FilterBehavior = new NumberWrapper();
            }
            // Unlike ReportName, this value is overwritten with 0 on every start, even if a value
            // was already set.
            FilterBehavior.Value = 0;

            //Зарегистрировать получателя событий 
            RegisterOperationEventSubscriber();

			base.OnStarting(parameters);
		}
	}
}
