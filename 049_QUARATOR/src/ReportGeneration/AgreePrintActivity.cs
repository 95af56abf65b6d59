/*
 * Runs a print-and-agree phase whose options arrive as wrapped script parameters. OnGetViewModel
 * creates the view model and stores it in WM, and OnStarted then calls WM.Init on it, so the view
 * model must exist before the activity starts. On start, a true DeferExecute flag ends the
 * activity at once unless the script is repeating. Otherwise null numeric options are set to zero
 * and handed to the view model. The activity ends itself once its last child activity has
 * terminated.
 */
using System.Diagnostics;
using System.Xml.Schema;
using QUARATOR.Activity.Core;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Controls;
using QUARATOR.Controls.OutputMode;
using QUARATOR.Controls.PrintWPFReport;
using QUARATOR.CoreActivities.Validation;
using QUARATOR.DataExport;
using QUARATOR.ReportGeneration;
using QUARATOR.ReportGeneration.ReportExec;
using QUARATOR.Tools.Reports;
using QUARATOR.TypeManager;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;


namespace QUARATOR.ReportGeneration
{
	public class AgreePrintActivity: RBasePhaseActivity
	{
		public AgreePrintActivity(QUARATOR.Core.OperationEngine.IScriptState scriptState)
			: base(scriptState)
		{
		}

		#region Поля и свойства
		/// <summary>
		/// Печать только при первом запуске
		/// </summary>
		private QUARATOR.Core.NumberWrapper printOnlyFirstTime = new QUARATOR.Core.NumberWrapper(0);
		public QUARATOR.Core.NumberWrapper PrintOnlyFirstTime
		{
			get
			{
				return printOnlyFirstTime;
			}
			set
			{
				printOnlyFirstTime = value;
			}
		}

		/// <summary>
		/// Выбор печатаемой группы
		/// </summary>
		private QUARATOR.Core.NumberWrapper printGroup = new QUARATOR.Core.NumberWrapper(0);
		public QUARATOR.Core.NumberWrapper PrintGroup
		{
			get
			{
				return printGroup;
			}
			set
			{
				printGroup = value;
			}
		}

		/// <summary>
		/// Признак необходимости печати подчиненных документов
		/// </summary>
		QUARATOR.Core.NumberWrapper printSecondaryObjects = new QUARATOR.Core.NumberWrapper(0);
		public QUARATOR.Core.NumberWrapper PrintSecondaryObjects
		{
			get
			{
				return printSecondaryObjects;
			}
			set
			{
				printSecondaryObjects = value;
			}
		}

		/// <summary>
		/// Режим вывода
		/// </summary>
		QUARATOR.Core.NumberWrapper outputMode = new QUARATOR.Core.NumberWrapper(1);
		[QUARATOR.Activity.Core.ActivityParameter(AlternativeName="OutputMode")]
		public QUARATOR.Core.NumberWrapper OutputMode
		{
			get
			{
				return outputMode;
			}
			set
			{
				outputMode = value;
			}
		}

		/// <summary>
		/// Выбранное устройство печати
		/// </summary>
		[QUARATOR.Activity.Core.ActivityParameter(AlternativeName = "OutputDeviceName")]
		QUARATOR.Core.StringWrapper OutputDevice
		{
			get;
			set;
		}

		[QUARATOR.Activity.Core.ActivityParameter(AlternativeName = "DeferExecute")]
		QUARATOR.Core.BoolWrapper LiteExex
		{
			get;
			set;
		}

		/// <summary>
		/// Количество печатаемых копий
		/// </summary>
		QUARATOR.Core.NumberWrapper copies = new QUARATOR.Core.NumberWrapper(0);
		public QUARATOR.Core.NumberWrapper Copies
		{
			get
			{
				return copies;
			}
			set
			{
				copies = value;
			}
		}

		/// <summary>
		/// Проставить новые номера отчетам при согласовании
		/// </summary>
		QUARATOR.Core.BoolWrapper generateNewNumbers = new QUARATOR.Core.BoolWrapper(false);
		public QUARATOR.Core.BoolWrapper GenerateNewNumbers
		{
			get
			{
				return generateNewNumbers;
			}
			set
			{
				generateNewNumbers = value;
			}
		}

		/// <summary>
		/// Имя группы отчетов
		/// </summary>
		QUARATOR.Core.StringWrapper GroupName
		{
			get;
			set;
		}
		#endregion

		/// <summary>
		/// Assigned only in OnGetViewModel; OnStarted dereferences it without a check.
		/// </summary>
		AgreePrintViewModel WM;

		protected override QUARATOR.View.Core.IView OnGetView()
		{
			return new PrintView();
		}

		protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
		{
			WM = new AgreePrintViewModel(this);
			return WM;
		}

		protected override void OnStarted()
		{
			base.OnStarted();

			// The short-circuit test means a null or false flag skips this block. A true flag on a
			// first, non-repeating run terminates before any initialisation.
			if (LiteExex.Value.GetValueOrDefault() && LiteExex.Value!=null)
			{
				if (!ScriptState.IsRepeating)
				{
					Terminate();
					return;
				}
			}

			// Each null option is set to 0 here so the int cast and the > 0 tests below always
			// have a value to work with.
			if (PrintGroup.Value == null)
			{
				PrintGroup.Value = 0;
			}

			if (PrintSecondaryObjects.Value == null)
			{
				PrintSecondaryObjects.Value = 0;
			}

			if (PrintOnlyFirstTime.Value == null)
			{
				PrintOnlyFirstTime.Value = 0;
			}

			// Numeric options become booleans through > 0, so a PrintOnlyFirstTime of 2 passes
			// true and 0 passes false. Copies is not defaulted and goes through as its raw value,
			// which may be null.
			WM.Init((int)PrintGroup.Value, PrintSecondaryObjects.Value > 0, PrintOnlyFirstTime.Value > 0,  Copies.Value, this.OutputMode, this.OutputDevice);
		}

		protected override void OnTerminatingChildActivity(QUARATOR.Activity.Core.IActivity activity)
		{
			base.OnTerminatingChildActivity(activity);
			// The base class handles the terminating child first, and only then is the remaining
			// count checked. When the last child finishes, this activity finishes too.
			if (this.ChildActivities.Count == 0)
				Terminate();
		}
	}
}
