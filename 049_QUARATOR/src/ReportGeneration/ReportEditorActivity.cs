/*
 * Opens the report editor. The activity sizes an EditorView to fit the primary screen. It then
 * builds a ReporEditorViewModel from its wrapper parameters: report ID, copy, read-only and
 * execution-disabled flags. ReportFormEditor inherits this behaviour unchanged.
 */
using System;
using QUARATOR.Activity.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.AccountOperation;
using QUARATOR.Core;
using QUARATOR.Collection;
using QUARATOR.ViewModel.Core;
using System.Windows;
using QUARATOR.ReportGeneration;
using QUARATOR.Controls;

using QUARATOR.ReportGeneration.ReportEditor.Editor;
using QUARATOR.ReportGeneration.ReportEditor.Editor.View;
using QUARATOR.View.Core;

namespace QUARATOR.ReportGeneration
{
    public class ReportEditorActivity : RBasePhaseActivity
    {

        #region Параметры


        /// <summary>
        /// ID отчета
        /// </summary>
        public NumberWrapper ReportID { get; set; }

        /// <summary>
        /// Сделать копию отчета 
        /// </summary>
        public BoolWrapper New { get; set; }


        /// <summary>
        /// Только чтение
        /// </summary>
        public BoolWrapper IsReadonly { get; set; }

        /// <summary>
        /// Запретить выполнение отчета
        /// </summary>
        public BoolWrapper DisableExecute { get; set; }


        #endregion
        #region Конструкторы

        static ReportEditorActivity()
        {
            
        }
        public ReportEditorActivity(IScriptState scriptState) : base(scriptState) 
		{
		 
		}
        #endregion

        protected override IView OnGetView()
        {
          FrameworkElement elm = new EditorView();
          // The view is measured against the primary screen less 100 units each way, then fixed at
          // its desired size plus 5. For example, on a 1920×1080 screen the limit is 1820×980, and
          // a view wanting 800×600 becomes 805×605.
          double ScreenWidth = SystemParameters.PrimaryScreenWidth-100;	
          double ScreenHeight = SystemParameters.PrimaryScreenHeight - 100;

          elm.Measure(new System.Windows.Size(ScreenWidth, ScreenHeight));
          elm.Height = elm.DesiredSize.Height + 5;
          elm.Width = elm.DesiredSize.Width + 5;
		  return elm as IView;
        }

        protected override IViewModel OnGetViewModel()
        {
            QUARATOR.Reports.ReporEditorViewModel viewModel=null;
            // The view model is created on the application dispatcher with Invoke, which blocks
            // until the lambda has run, so viewModel is assigned before it is returned.
            System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() => 
            {
                // Each optional flag counts as true only when its wrapper is set and holds true; a
                // null wrapper means false. ReportID has no such check and must be supplied.
                bool New = false;
                if (this.New != null && this.New.Value == true)
                    New = true; 
                bool isReadonly = false;
                if (IsReadonly != null && IsReadonly.Value == true)
                    isReadonly = true;
                bool disableExecute= false;
                if (DisableExecute != null && DisableExecute.Value == true)
                    disableExecute= true;
                viewModel = 
                    new QUARATOR.Reports.ReporEditorViewModel((IActivity)this,  ReportID.Value, New, isReadonly, disableExecute);
            }));
            return viewModel; 
        }

    }

	public class ReportFormEditor : ReportEditorActivity
	{

		public ReportFormEditor(IScriptState scriptState)
			: base(scriptState)
		{
			 
		}
	}


}
