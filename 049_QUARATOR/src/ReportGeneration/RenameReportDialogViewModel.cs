/*
 * Backs a dialog for a report being loaded. The user can rename it, reload it under its original
 * names, or merge its transitions with the existing report that has the original short name. The
 * constructor records the starting names and wraps each transition of the loaded report for
 * display. The Name and ShortName setters record a validation error while the value clashes with
 * an existing report. The merge commands rebuild the wrappers and flag entries the merge omitted.
 * Cancelling a merge restores the transitions from the supplied XML node. Each closing path sets
 * Result before calling term.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml;
using QUARATOR.Activity.Core;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Controls;
using QUARATOR.Controls.ThreeStateUsage;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Reports;
using QUARATOR.Tools.Reports;
using QUARATOR.TypeManager;
using QUARATOR.TypeManager.Report;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.ReportGeneration
{
	public class RenameReportDialogViewModel: RBaseEditablePhaseViewModel
	{
		#region Private fields

		/// <summary>
		/// CancelMegre reads the first Transitions element of this node to restore the transitions
		/// as they were loaded.
		/// </summary>
		private XmlNode _xmlNode;
		private RReportTransitionWrapper _selectedTransition;
		private MasterReportTransionModel _masterReportTransionModel;
		/// <summary>
		/// Loaded lazily by BaseReport. It stays null while no report with the original short name
		/// exists.
		/// </summary>
		private CydaLixReport _baseReport;

		/// <summary>
		/// These start with the requested size. When term closes without a parent window, it
		/// overwrites them with the view's actual size, so Width and Height report the last shown
		/// size.
		/// </summary>
		private double _width = Double.NaN;
		private double _height = Double.NaN;

		/// <summary>
		/// Starts as Cancel, so a dialog closed without any command reads as cancelled.
		/// </summary>
		private RenameResult result = RenameResult.Cancel;		

		private string _begName, _name;
		private string _shortName, _begShortName;
		private bool _rememberChoice, _canRememberChoice = true;

		private ObservableCollection<RReportTransitionWrapper> _reportTransitionWrappers;
		private RBaseViewObjCollection<RReportTransition> _transitions;

		#endregion

		#region Ctor

		public RenameReportDialogViewModel(CydaLixReport report, XmlNode xmlNode, IActivity activity, double width, double height)
			:base(activity)
		{
			_width = width;
			_height = height;

			this._xmlNode = xmlNode;

			_begName = report.Name;
			// Because _name is still null here, the setter sets _begName again and immediately
			// runs the duplicate check. A report whose name already exists therefore opens with an
			// error already recorded.
			Name = _begName;

			_begShortName = report.ShortName;
			ShortName = _begShortName;

			LoadedReport = report;

			// Going through the Transitions setter builds one wrapper per transition. Each wrapper
			// sets Use to true, which clears Deleted on that transition.
			Transitions = LoadedReport.Transitions;

			RBaseVisualActivity VisualActivity = Activity as RBaseVisualActivity;
			if (width != Double.NaN)
				(VisualActivity.View as System.Windows.FrameworkElement).Width = width;
			if (height != Double.NaN)
				(VisualActivity.View as System.Windows.FrameworkElement).Height = height;
		}

		#endregion

		#region Public properties

		public double Width
		{
			get
			{
				return _width;
			}
		}

		public double Height
		{
			get
			{
				return _height;
			}
		}

		public bool TransitionsMerging
		{
			get;
			private set;
		}

		public RReportTransitionWrapper SelectedTransition
		{
			// Clearing the cached master model makes the next read of
			// SelectedMasterReportTransionModel build a fresh one for the new selection.
			set
			{
				_selectedTransition = value;
				RaisePropertyChanged<RReportTransitionWrapper>(() => SelectedTransition);

				_masterReportTransionModel = null;
				RaisePropertyChanged<MasterReportTransionModel>(() => SelectedMasterReportTransionModel);
			}
			get
			{
				return _selectedTransition;
			}
		}

		public MasterReportTransionModel SelectedMasterReportTransionModel
		{
			// A model is built only for a report-to-report transition. Any other transition type,
			// or no selection, yields null.
			get
			{
				RReport2ReportTransition Transition = null;
				if (SelectedTransition != null)
					Transition = SelectedTransition.Transition as RReport2ReportTransition;

				if (_masterReportTransionModel == null && Transition != null)
					_masterReportTransionModel = new MasterReportTransionModel(Transition);

				return _masterReportTransionModel;
			}
		}

		public CydaLixReport LoadedReport
		{
			get;
			private set;
		}

		public CydaLixReport BaseReport
		{
			get
			{
				// The lookup runs only when the original short name exists. It is cached after it
				// first succeeds; until then it is repeated on every read.
				if (_baseReport == null && RReportsList.ExistShortName(_begShortName, -1))
				{
					_baseReport = CydaLixReport.GetReport(_begShortName);
				}
				return _baseReport;
			}
		}

		public System.Windows.Window ParentWindow
		{
			set;
			get;
		}

		public RenameResult Result
		{
			get
			{
				return result;
			}
		}

		public decimal Id
		{
			set;
			get;
		}

		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				// Only the first assignment sets the starting value. CanReload and
				// CanMegreTransitions compare the current name against it.
				if (_name == null)
					_begName = value;
				_name = value;
				// While the name clashes, an error stays under the "Name" key. It is removed as
				// soon as a free name is entered.
				if (RReportsList.ExistName(_name, -1))
					AddError("Name", "Отчет с таким именем уже существует");
				else
					RemoveError("Name");
				RaisePropertyChanged("Name");
			}
		}

		public string ShortName
		{
			get
			{
				return _shortName;
			}
			set
			{
				if (_shortName == null)
					_begShortName = value;
				_shortName = value;
				if (RReportsList.ExistShortName(_shortName, -1))
					AddError("ShortName", "Отчет с таким кратким именем уже существует");
				else
					RemoveError("ShortName");
				RaisePropertyChanged("ShortName");
			}
		}

		public bool RememberChoice
		{
			get
			{
				return _rememberChoice;
			}
			set
			{
				_rememberChoice = value;
				RaisePropertyChanged<bool>(() => RememberChoice);
			}
		}

		public bool CanRememberChoice
		{
			get
			{
				return _canRememberChoice;
			}
			set
			{
				_canRememberChoice = value;
				RaisePropertyChanged<bool>(() => CanRememberChoice);
			}
		}

		public ObservableCollection<RReportTransitionWrapper> ReportTransitionWrappers
		{
			get
			{
				if (_reportTransitionWrappers == null)
					_reportTransitionWrappers = new ObservableCollection<RReportTransitionWrapper>();
				return _reportTransitionWrappers;
			}
		}

		public RBaseViewObjCollection<RReportTransition> Transitions
		{
			get
			{
				return _transitions;
			}
			set
			{
				// The whole wrapper list is rebuilt, so any earlier merge flags and comments are
				// lost and Use returns to true for every transition.
				ReportTransitionWrappers.Clear();
				_transitions = value;

				foreach (RReportTransition Transition in _transitions)
				{
					ReportTransitionWrappers.Add(new RReportTransitionWrapper(Transition));
				}
			}
		}
		#endregion

		#region ReloadCommand

		System.Windows.Input.ICommand _reloadCommand;
		public System.Windows.Input.ICommand ReloadCommand
		{
			get
			{
				if (_reloadCommand == null)
					_reloadCommand = new QUARATOR.Core.RDelegateCommand(ReloadExe, CanReload);

				return _reloadCommand;
			}
		}

		private void ReloadExe(object x)
		{
			// The merge variant only records its result and leaves the dialog open. A plain reload
			// records Reload and closes.
			if (x != null && (x.ToString() == "MegreTransitions"))
			{
				result = RenameResult.ReloadAndMergeTransitions;
				return;
			}

			result = RenameResult.Reload;
			term();
		}

		private bool CanReload(object x)
		{
			bool canReload = false;
			// Reload is allowed only while both names equal their starting values. For example,
			// editing ShortName disables it and forces RememberChoice off.
			if ((_begName == Name) && (_begShortName == ShortName))
			{
				canReload = true;
			}
			else
			{
				RememberChoice = false;
			}
			RaisePropertyChanged<bool>(() => CanRememberChoice);

			return canReload;
		}

		#endregion

		#region AddTransitionCommand

		System.Windows.Input.ICommand _addTransitionCommand;

		public System.Windows.Input.ICommand AddTransitionCommand
		{
			get
			{
				if (_addTransitionCommand == null)
					_addTransitionCommand = new QUARATOR.Core.RDelegateCommand((X) => AddTransition(X), (X) => CanAddTransition(X));

				return _addTransitionCommand;
			}
		}

		private void AddTransition(object param)
		{
			if (param != null)
			{
				switch (param.ToString())
				{
					case "changeReport": ChangeTargetInTransition(true); break;
					case "changeOperation": ChangeTargetInTransition(false); break;
					default: break;
				}
			}
		}

		private void ChangeTargetInTransition(bool rep)
		{
			string ShortName;
			string Msg;
			if (rep)
			{
				ShortName = "Reports";
				Msg = "отчет";
			}
			else
			{
				ShortName = "TypicalOperation";
				Msg = "операцию";
			}

			// Opens a selection grid over either the "Reports" list or the "TypicalOperation"
			// list. The chosen id is applied in the Terminated handler.
			DataGridActivity DataGridActivity = new DataGridActivity(ScriptState)
			{
				SelectObject = new QUARATOR.Core.BoolWrapper(true),
				IdSelectedObject = new QUARATOR.Core.NumberWrapper(),
				TypeSelectedObject = new QUARATOR.Core.NumberWrapper(),
				ReportName = new QUARATOR.Core.StringWrapper(ShortName),
				FilterBehavior = new QUARATOR.Core.NumberWrapper(1),
			};
			DataGridActivity.Terminated += ChangeReportInTransitionActivityTerminated;
			DataGridActivity.Start(new ActivityParameters(), this.Activity as IVisualActivity, "Выберите " + Msg);
		}

		void ChangeReportInTransitionActivityTerminated(IActivity sender)
		{
			try
			{
				var DataGridActivity = sender as DataGridActivity;
				// The handler unsubscribes first, so each grid delivers its selection exactly
				// once.
				DataGridActivity.Terminated -= ChangeReportInTransitionActivityTerminated;
				if (DataGridActivity.IdSelectedObject != null)
				{
					// A null selection means nothing was chosen, and the transition is left
					// unchanged.
					if (DataGridActivity.IdSelectedObject.IsNull)
						return;

					// For the report grid, the chosen id is turned into a short name and stored as
					// the target report. Otherwise the id itself is stored as the target
					// operation.
					if (DataGridActivity.Report.ShortName == "Reports")
						(this.SelectedTransition.Transition as RReport2ReportTransition).TargetReportName = RReportsList.GetShortName(DataGridActivity.IdSelectedObject.Value.Value);
					else
						(this.SelectedTransition.Transition as RReport2OperationTransition).TargetOperationID = DataGridActivity.IdSelectedObject.Value.Value;
				}
			}
			catch(Exception Ex)
			{
				// Any exception raised while applying the selection is shown as a message rather
				// than propagated.
				QUARATOR.Common.REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка начитки перехода", Ex));
			}
		}

		private bool CanAddTransition(object param)
		{
			return true;
		}

		#endregion

		#region MegreTransitionsCommand

		System.Windows.Input.ICommand _megreTransitionsCommand;
		public System.Windows.Input.ICommand MegreTransitionsCommand
		{
			get
			{
				if (_megreTransitionsCommand == null)
					_megreTransitionsCommand = new QUARATOR.Core.RDelegateCommand(MegreTransitionsExe, CanMegreTransitions);

				return _megreTransitionsCommand;
			}
		}

		private void MegreTransitionsExe(object x)
		{
			// The "CancelMegre" parameter restores the pre-merge transitions. Any other parameter,
			// including null, performs the merge.
			if (x != null && (x.ToString() == "CancelMegre"))
			{
				CancelMegre();
				return;
			}
			else
			{
				MegereTransions();
			}

		}

		private void CancelMegre()
		{
			// The XPath "//Transitions" matches the first such element anywhere in the document.
			// If none is found, LoadedReport keeps its current transitions, but the wrappers are
			// still rebuilt.
			XmlNode TransitionsNode = _xmlNode.SelectSingleNode("//Transitions");
			if (TransitionsNode != null)
				LoadedReport.LoadTransitionsFromXml(TransitionsNode);

			Transitions = LoadedReport.Transitions;
			TransitionsMerging = false;
			RaisePropertyChanged<bool>(() => TransitionsMerging);
		}

		private void MegereTransions()
		{				
			// The merge fills this list with tuples of a flag, the transition, a decimal? and a
			// comment. Only the flag, the transition and the comment are read below.
			var OmittedTransitions = new System.Collections.Generic.List<Tuple<RMergingResultFlag, RReportTransition, decimal?, string>>();
			// Without a base report nothing is merged, yet the wrappers are still rebuilt and
			// merging mode is switched on.
			if (BaseReport != null)
				LoadedReport.MergeTransitions(BaseReport, OmittedTransitions);
			Transitions = LoadedReport.Transitions;

			foreach (var Transition in ReportTransitionWrappers)
			{
				// Each wrapper takes the flag and comment of the first omitted entry whose
				// transition Equals its own. Wrappers with no match keep the Ok flag.
				foreach (var Omitted in OmittedTransitions)
				{
					if (Transition.Transition.Equals(Omitted.Item2))
					{
						Transition.Flag = Omitted.Item1;
						Transition.Comment = Omitted.Item4;
						break;
					}
				}
			}

			TransitionsMerging = true;
			RaisePropertyChanged<bool>(() => TransitionsMerging);
		}

		private bool CanMegreTransitions(object x)
		{
			// Cancel is enabled only while merging. Merge is enabled only when not merging and
			// both names are unchanged; every other case returns false.
			bool canMegre = false;
			if (x != null && (x.ToString() == "CancelMegre"))
			{
				canMegre = TransitionsMerging;
			}
			else if ((_begName == Name) && (_begShortName == ShortName))
			{
				canMegre = !TransitionsMerging;
			}
			return canMegre;
		}

		#endregion
		
		protected override void OnCloseCommand()
		{
			result = RenameResult.Cancel;
			term();
		}

		protected override void OnOkCommand()
		{
			result = RenameResult.Rename;
			term();
		}

		void term()
		{
			// Inside a window, closing the window is enough. Otherwise the view's actual size is
			// captured before the activity is terminated.
			if (ParentWindow != null)
				ParentWindow.Close();
			else
			{
				RBaseVisualActivity VisualActivity = Activity as RBaseVisualActivity;
				_width = (VisualActivity.View as System.Windows.FrameworkElement).ActualWidth;
				_height = (VisualActivity.View as System.Windows.FrameworkElement).ActualHeight;
				Activity.Terminate();
			}
		}

		protected override bool OnCanOkCommand()
		{
			// OK stays disabled while the aggregated validation error text is not empty.
			return String.IsNullOrEmpty(((System.ComponentModel.IDataErrorInfo)this).Error);
		}
	}

	/// <summary>
	/// Pairs a transition with its merge flag, a comment and a Use switch for display in the
	/// dialog.
	/// </summary>
	public class RReportTransitionWrapper: QUARATOR.Core.ObservableObject
	{
		/// <summary>
		/// Stays Ok unless the merge reports this transition. The setter raises no change
		/// notification.
		/// </summary>
		private RMergingResultFlag _flag = RMergingResultFlag.Ok;
		public RMergingResultFlag Flag
		{
			get
			{
				return _flag;
			}
			set
			{
				_flag = value;
			}
		}
		public string Comment
		{
			get;
			set;
		}

		public RReportTransitionWrapper(RReportTransition transition)
		{
			Transition = transition;
			Use = true;
		}

		private bool _use;
		public bool Use
		{
			get
			{
				return _use;
			}
			set
			{
				_use = value;
				// Unchecking Use marks the underlying transition as Deleted. The constructor sets
				// Use to true, so every wrapped transition starts out not deleted.
				Transition.Deleted = !value;
			}
		}

		public RReportTransition Transition
		{
			get;
			private set;
		}
	}

}
