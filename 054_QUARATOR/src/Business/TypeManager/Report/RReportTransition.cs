/*
 * Models a report transition: a report-owned object with a name, target, picture, order number,
 * condition script and a list of parameter mappings. Its boolean options are packed into the
 * single integer _flags. Mappings are read lazily from R03 on first access, unless the object came
 * from XML, in which case SetNodes fills them. The condition checker is built lazily and kept in
 * sync by the IsCSharp and TransionCondition setters. Saving writes the transition row first and
 * then its mappings, while deleting removes the mappings first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq.Expressions;
using System.Xml;
using QUARATOR.Collection.Builder;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.OraException;
using QUARATOR.ViewModel.Core;
namespace QUARATOR.Business.TypeManager.Report
{
	/// <summary>
	/// Loads through the named procedure. The transition ID goes in as a decimal input on load and
	/// as input-output on save, so the save can hand back the stored ID.
	/// </summary>
	[RLoadProcedure("REPORT_MANAGER.GetReportTransition", ThisOnly = true), RSavedClassProperty("TPID", "TypeID"), RSavedClassProperty("p_TRID", "p_nID", "ID", LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.Input, SavedOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.InputOutput)]
	public abstract class RReportTransition : RReportChildObject, IReportTransition, QUARATOR.Core.IBaseTransition, IOrderedObject
	{
		private string _target;
		private decimal _reportID;
		protected string _picture;
		internal RTransitionType _transitionType;
		private RBaseViewObjCollection<RReportTransitionMapping> _mappings;
		internal bool _mappingLoaded;
		private int _mOrder;
		private int _flags;
		private string _transionCondition;
		private RTransionChecker _transionChecker;
		public RReportTransition(CydaLixReport report)
			: base(report)
		{
		}
		/// <summary>
		/// Without a report the transition counts as already stored, so VirtSave writes it only
		/// when Changed. Report is resolved later from _reportID.
		/// </summary>
		public RReportTransition()
		{
			base.New = false;
		}
		[RSavedProperty("", "Target")]
		public string Target
		{
			get
			{
				CheckLoad();
				return _target;
			}
			set
			{
				_target = value;
				RaisePropertyChanged(() => Target);
			}
		}
		public virtual string Name
		{
			get
			{
				return base.Name;
			}
			set
			{
				base.Name = value;
			}
		}
		IReport IReportTransition.Report
		{
			get
			{
				return Report;
			}
		}
		public override CydaLixReport Report
		{
			get
			{
				// The report is fetched once and then cached. _reportID comes from R11PTID in
				// VirtLoad and stays 0 if that column was null.
				if (_report == null)
				{
					_report = CydaLixReport.GetReport(_reportID);
				}
				return _report;
			}
		}
		[RSavedProperty("", "Picture")]
		public string Picture
		{
			get
			{
				return _picture;
			}
			set
			{
				_picture = value;
				NotifyPropertyChanged("Picture");
				NotifyPropertyChanged("Changed");
			}
		}
		[RSavedProperty("", "TransitionType")]
		public RTransitionType TransitionType
		{
			get
			{
				return _transitionType;
			}
		}
		[LoadedCollection(Name = "Маппинги", ItemType = typeof(RReportTransitionMapping))]
		public RBaseViewObjCollection<RReportTransitionMapping> Mappings
		{
			get
			{
				if (_mappings == null)
				{
					_mappings = new RBaseViewObjCollection<RReportTransitionMapping>();
					// An XML-loaded transition keeps the empty collection for SetNodes to fill.
					// Once _mappings is set it is never reloaded.
					if (!IsLoadedFromXml && (_report == null || !_mappingLoaded))
					{
						_mappings = LoadMappings();
						_mappingLoaded = true;
					}
				}
				return _mappings;
			}
		}
		private RBaseViewObjCollection<RReportTransitionMapping> LoadMappings()
		{
			RBaseViewObjCollection<RReportTransitionMapping> rBaseViewObjCollection = new RBaseViewObjCollection<RReportTransitionMapping>();
			// A new transition has no stored rows, so no query is run.
			if (base.New)
			{
				return rBaseViewObjCollection;
			}
			// Restricts R03 to this report and transition and to type codes 5, 6, 7 and 11,
			// ordered by R03TOKN so the mappings keep that order.
			string text = "select R03RLID, R03PTID, R03TYPE, R03PRID, R03CFLD, R03TOKN, R03COND, R03FLAG, R03TRID from R03 where R03PTID = :nReportID and R03TRID=:ID  and R03TYPE in (5, 6, 7, 11) order by R03TOKN";
			RBaseCommand rBaseCommand = new RBaseCommand(text);
			rBaseCommand.Parameters.Add("nReportID", _reportID);
			rBaseCommand.Parameters.Add("ID", ID);
			using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
			{
				using (IDataReader dataReader = provider.ExecuteReader(rBaseCommand.SQL, rBaseCommand.Parameters))
				{
					while (dataReader.Read())
					{
						// Each mapping gets this transition as owner but no report.
						RReportTransitionMapping rReportTransitionMapping = new RReportTransitionMapping(null, this);
						rReportTransitionMapping.Load(dataReader);
						rBaseViewObjCollection.Add(rReportTransitionMapping);
					}
				}
			}
			_mappingLoaded = true;
			return rBaseViewObjCollection;
		}
		/// <summary>
		/// VirtLoad sets this together with OrderNumber, so the loaded order is still known after
		/// OrderNumber is edited.
		/// </summary>
		public int InitialOrderNumber
		{
			get;
			set;
		}
		[RSavedProperty("OrderNumber")]
		public int OrderNumber
		{
			get
			{
				return _mOrder;
			}
			set
			{
				_mOrder = value;
				NotifyPropertyChanged(() => OrderNumber);
			}
		}
		/// <summary>
		/// Unlike the boolean wrappers below, this setter raises no change notification.
		/// </summary>
		[RSavedProperty("", "Flags")]
		public int Flags
		{
			get
			{
				return _flags;
			}
			set
			{
				_flags = value;
			}
		}
		public bool StartOnEachRecord
		{
			get
			{
				// Each wrapper reads one bit of _flags. Its setter sets or clears only that bit
				// and leaves the others as they were.
				return BitUtility.BitGet((RReport2OperationTransitionFlags)_flags, RReport2OperationTransitionFlags.OneOperationOnEachRecord);
			}
			set
			{
				_flags = (int)BitUtility.SetFlag((RReport2OperationTransitionFlags)_flags, RReport2OperationTransitionFlags.OneOperationOnEachRecord, value);
				NotifyPropertyChanged("StartOnEachRecord");
				NotifyPropertyChanged("Changed");
			}
		}
		[RSavedProperty("", "IsCSharpScript")]
		public bool IsCSharp
		{
			get
			{
				return BitUtility.BitGet((RReport2OperationTransitionFlags)_flags, RReport2OperationTransitionFlags.CSharpScript);
			}
			set
			{
				_flags = (int)BitUtility.SetFlag((RReport2OperationTransitionFlags)_flags, RReport2OperationTransitionFlags.CSharpScript, value);
				NotifyPropertyChanged("IsCSharp");
				// An already built checker must follow the script language, or it would compile
				// the condition the wrong way.
				if (_transionChecker != null)
				{
					_transionChecker.IsCSharp = IsCSharp;
				}
				NotifyPropertyChanged("Changed");
			}
		}
		public bool HideWhenDisabled
		{
			get
			{
				return BitUtility.BitGet((RReport2OperationTransitionFlags)_flags, RReport2OperationTransitionFlags.HideWhenDisabled);
			}
			set
			{
				_flags = (int)BitUtility.SetFlag((RReport2OperationTransitionFlags)_flags, RReport2OperationTransitionFlags.HideWhenDisabled, value);
				NotifyPropertyChanged(() => HideWhenDisabled);
			}
		}
		public bool SelectedObjectNeeds
		{
			get
			{
				// Stored inverted: a zero flags value means selected objects are needed.
				return !BitUtility.BitGet((RReport2OperationTransitionFlags)Flags, RReport2OperationTransitionFlags.NoNeedsSelectedObjects);
			}
			set
			{
				Flags = (int)BitUtility.SetFlag((RReport2OperationTransitionFlags)Flags, RReport2OperationTransitionFlags.NoNeedsSelectedObjects, !value);
				NotifyPropertyChanged(() => SelectedObjectNeeds);
			}
		}
		public bool IsConfirmStart
		{
			get
			{
				return BitUtility.BitGet((RReport2OperationTransitionFlags)Flags, RReport2OperationTransitionFlags.ConfirmStart);
			}
			set
			{
				Flags = (int)BitUtility.SetFlag((RReport2OperationTransitionFlags)Flags, RReport2OperationTransitionFlags.ConfirmStart, value);
				NotifyPropertyChanged(() => IsConfirmStart);
			}
		}
		public bool IsStandard
		{
			get
			{
				return BitUtility.BitGet((RReport2OperationTransitionFlags)Flags, RReport2OperationTransitionFlags.IsStandard);
			}
			set
			{
				Flags = (int)BitUtility.SetFlag((RReport2OperationTransitionFlags)Flags, RReport2OperationTransitionFlags.IsStandard, value);
				NotifyPropertyChanged(() => IsStandard);
				NotifyPropertyChanged(() => Changed);
			}
		}
		[RSavedProperty("", "TransionCondition")]
		public string TransionCondition
		{
			get
			{
				return _transionCondition;
			}
			set
			{
				_transionCondition = value;
				if (_transionChecker != null)
				{
					_transionChecker.Condition = _transionCondition;
				}
				NotifyPropertyChanged("TransionCondition");
				NotifyPropertyChanged("Changed");
			}
		}
		public DataColumnCollection SqlQyeryColumnCollection
		{
			get;
			set;
		}
		public RTransionChecker TransionChecker
		{
			get
			{
				// With a blank condition outside edit mode the current checker is returned as is,
				// which may be null. Otherwise one is built once from the current condition and
				// language.
				if (string.IsNullOrWhiteSpace(TransionCondition) && !ForEdit)
				{
					return _transionChecker;
				}
				if (_transionChecker == null)
				{
					REnvironment.Current.Protocol.PutDebugMessage("-->Инициализация класса RTransionChecker( нужна только один раз, если существует условие перехода и каждый раз  при редактированиии) " + TransionCondition);
					_transionChecker = new RTransionChecker(Report)
					{
						IsCSharp = IsCSharp
					};
					_transionChecker.Condition = TransionCondition;
				}
				return _transionChecker;
			}
		}
		/// <summary>
		/// Dropping the checker makes the next TransionChecker read rebuild it from the current
		/// condition.
		/// </summary>
		internal void deleteTransionChecker()
		{
			_transionChecker = null;
		}
		/// <summary>
		/// Returns false until TransionChecker has built the checker, because this method does not
		/// build it.
		/// </summary>
		public bool CanExecute(IScriptState scriptState, IList selectedItems, IList<ICheckedNamedValue> inputParam, QUARATOR.Business.Core.IBDObjectReference context)
		{
			if (_transionChecker != null)
			{
				return _transionChecker.Check(selectedItems, inputParam, scriptState, context);
			}
			return false;
		}
		public override bool NeedToSave
		{
			get
			{
				bool flag = base.NeedToSave;
				// Reading Mappings here can run the mapping query if it has not been loaded yet.
				return flag | Mappings.Changed;
			}
		}
		internal void OldVirtLoad(IDataReader rec)
		{
			// Reads only the flags from an R03 row and marks the object loaded. In edit mode it
			// snapshots dynamic properties.
			_flags = Convert.ToInt32(rec["R03FLAG"]);
			base.New = false;
			_IsLoad = true;
			if (ForEdit)
			{
				base.SavedPropColl.SetDinProp(this);
			}
		}
		protected override void VirtLoad(IDataRecord rec)
		{
			// Null columns leave their fields untouched. Values go through the setters, so change
			// notifications fire during loading.
			ID = Convert.ToDecimal(rec["R11TRID"]);
			object value = rec["R11NAME"];
			if (value != DBNull.Value)
			{
				Name = value.ToString();
			}
			value = rec["R11FLAG"];
			if (value != DBNull.Value)
			{
				_flags = Convert.ToInt32(value);
			}
			value = rec["R11PICT"];
			if (value != DBNull.Value)
			{
				Picture = value.ToString();
			}
			value = rec["R11TRCN"];
			if (value != DBNull.Value)
			{
				TransionCondition = value.ToString();
			}
			value = rec["R11ORDN"];
			if (value != DBNull.Value)
			{
				OrderNumber = Convert.ToInt32(value);
				InitialOrderNumber = OrderNumber;
			}
			value = rec["R11TARG"];
			if (value != DBNull.Value)
			{
				Target = value.ToString();
			}
			value = rec["R11PTID"];
			if (value != DBNull.Value)
			{
				// Parsed from the column's string form, so any numeric database type is accepted.
				_reportID = decimal.Parse(value.ToString());
			}
			base.New = false;
			// The snapshot is taken only in edit mode, after New is cleared and after all loaded
			// values are in place.
			if (ForEdit)
			{
				base.SavedPropColl.SetDinProp(this);
			}
			value = rec["TPID"];
			if (value != DBNull.Value)
			{
				SetTypeID(long.Parse(value.ToString()));
			}
		}
		protected override void VirtDelete(IRSaveProvider provider)
		{
			// Mappings are deleted before the transition row they belong to.
			Mappings.Delete(provider);
			SaveReportTransitionAdaprter saveReportTransitionAdaprter = new SaveReportTransitionAdaprter(this);
			saveReportTransitionAdaprter.Deleted = true;
			saveReportTransitionAdaprter.Execute(provider);
		}
		protected override void VirtSave(IRSaveProvider pConnection)
		{
			if (base.New || base.Changed)
			{
				SaveReportTransitionAdaprter saveReportTransitionAdaprter = new SaveReportTransitionAdaprter(this);
				saveReportTransitionAdaprter.Execute(pConnection);
				// The adapter's ID is input-output, so a newly inserted transition gets its stored
				// ID here.
				ID = saveReportTransitionAdaprter.ID;
			}
			// Mappings are saved on every call, even when the transition row itself was not
			// written, and after the ID has been refreshed.
			Mappings.Save(pConnection);
		}
		protected override void SetSpecialAttribute(string name, string TypeName, string val)
		{
		}
		protected override void SetNodes(XmlNode Node)
		{
			// Query nodes are ignored, and any other node except Mappings is skipped.
			if (Node.Name == "Query")
			{
				return;
			}
			if (Node.Name == "Mappings")
			{
				// For an XML-loaded object this clears the empty collection without querying, and
				// the XML children then replace it.
				Mappings.Clear();
				foreach (XmlNode childNode in Node.ChildNodes)
				{
					RReportTransitionMapping item = new RReportTransitionMapping(Report, this);
					item.LoadFromXmlNode(childNode);
					Mappings.Add(item);
				}
			}
		}
		public override bool SimpleEquals(object obj)
		{
			bool flag = false;
			if (obj != null && GetType() == obj.GetType())
			{
				RReportTransition o = obj as RReportTransition;
				// Trailing '¤' characters are ignored and null counts as empty, so targets "A¤¤"
				// and "A" match.
				string text = (Target ?? string.Empty).TrimEnd('¤');
				string strB = (o.Target ?? string.Empty).TrimEnd('¤');
				// A match on target and name gives true. Otherwise the result falls back to
				// base.Equals.
				flag = ((text == strB && (Name ?? string.Empty) == (o.Name ?? string.Empty)) ? true : (true & base.Equals(obj)));
			}
			return flag;
		}
		protected override QUARATOR.Business.Core.ICompareResult VirtCompare(QUARATOR.Business.Core.IComparableObject obj)
		{
			return base.VirtCompare(obj, new List<string>
			{
				"ID",
				"Target"
			});
		}
		internal void ChangeReport(CydaLixReport prReport)
		{
			// Moving a transition to another report makes it new, so the next save inserts it
			// rather than updating the source row. Dynamic properties are captured before the
			// report is swapped, and the stored mappings are read before the transition is marked
			// new, because a new transition reads none.
			ForEdit = true;
			base.SavedPropColl.SetDinProp(this);
			_report = prReport;
			foreach (RReportTransitionMapping mapping in Mappings)
			{
				mapping.ChangeReport(prReport);
			}
			base.New = true;
		}
		public override bool OldValidate()
		{
			// A blank condition passes without touching any earlier error. Otherwise a failed
			// precheck records the compilation error under the key "TransionChecker", and a
			// success clears it.
			if (!string.IsNullOrWhiteSpace(TransionCondition))
			{
				if (!TransionChecker.Presheck())
				{
					AddError("TransionChecker", "", true, TransionChecker.CompilationError);
					return false;
				}
				RemoveError("TransionChecker");
			}
			return true;
		}
	}
}
