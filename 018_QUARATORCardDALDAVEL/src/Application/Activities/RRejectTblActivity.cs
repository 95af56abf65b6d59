/*
 * Data-grid activity that lists accepted card transaction rejects from the report tblRejectsList.
 * OnStarting calls SetReportParams, which normalises NMode and builds the report parameter string.
 * That string comes from NMode or the tblmode bank operation parameter, then from filter
 * parameters or operation documents, and FilterBehavior is set along the way. OnStarting then
 * derives selection mode and a default window title before starting the base grid. OnGetViewModel
 * loads report and collection, terminating on failure. It creates the view model once with the
 * derived Mode, then copies the header and the default-settings flag onto it.
 */
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;
using QUARATOR.CoreActivities.DataGrid;
using System.Linq;

using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core.OperationEngine.Data;

using QUARATOR.Card.DALDAVEL.Application.ViewModels;

using QUARATOR.Business.BankOperation;


namespace QUARATOR.Card.DALDAVEL.Application.Activities
{
	public class RRejectTblActivity : DataGridActivity
	{
		#region Properties
		[ActivityParameter(AlternativeName = "Режим")]
        public NumberWrapper NMode
        {
            get
            {
                return _nmode;
            }
            set
            {
            	_nmode = value;
                // Mode is computed from NMode, so both properties are announced when NMode
                // changes.
                NotifyPropertyChanged(() => NMode);
                NotifyPropertyChanged(() => Mode);
            }
        }
        NumberWrapper _nmode;

        /// <summary>
        /// A null or valueless NMode maps to Reference, and any other number is cast straight to
        /// the enum.
        /// </summary>
        public RejectWorkingMode Mode
        {
            get
            {
                return (NMode == null || NMode.Value == null) ? RejectWorkingMode.Reference : (RejectWorkingMode)NMode.Value.Value;
            }
        }

        /// <summary>
        /// Filled only in Processing mode, either from the script state or from the opidlist
        /// parameter.
        /// </summary>
        public decimal? Opid { get; set; }
		#endregion Properties
		
		#region Constructor
		public RRejectTblActivity(IScriptState scriptState)
            : base(scriptState)
        {
            ReportName = new StringWrapper("tblRejectsList");
        }
		#endregion

		#region Implementation
        protected override IViewModel OnGetViewModel()
        {
            try
            {
                SetReportAndCollection();
            }
            catch (System.Exception ex)
            {
                // An RTerminateActivityException is not logged as an error. Every exception still
                // terminates the activity, and no view model is returned.
                if (!(ex is RTerminateActivityException))
                    ScriptState.AddError("ERROR_PARAMS", ex.Message);

                Terminate();
                return null;
            }

            // On a repeated call the existing view model is reused, so Mode is applied only the
            // first time.
            if (dataGridViewModel == null)
            {
                dataGridViewModel = new RRejectTblViewModel(this, SqlCollection, Report, Mode);
            }

            if (PhaseWindowHeader != null && !PhaseWindowHeader.IsNull && dataGridViewModel != null && !string.IsNullOrWhiteSpace(PhaseWindowHeader.Value))
                dataGridViewModel.Title = PhaseWindowHeader.Value;

            if (SetDefaultSettingOnStart != null && !SetDefaultSettingOnStart.IsNull)
                dataGridViewModel.SetDefaultSettingOnStart = SetDefaultSettingOnStart.Value.Value;

            return dataGridViewModel;
        }

        protected override IView OnGetView()
        {
            return base.OnGetView();
        }

        protected override void OnStarting(IActivityParameters parameters)
        {
            Report_Parameters = SetReportParams(ScriptState);
            
            // Row selection is enabled only in SelectTransactions mode.
            Select_Object = Mode == RejectWorkingMode.SelectTransactions;

            if (PhaseWindowHeader == null || PhaseWindowHeader.IsNull)
                PhaseWindowHeader = new StringWrapper("Список принятых отказов по карточным транзакциям");

            base.OnStarting(parameters);
        }
        #endregion
        #region Methods
        protected virtual string SetReportParams(IScriptState scriptState)
        {
            string param = string.Empty;

            // The bound mode is remapped and written back, so Mode afterwards reflects the new
            // value. -2 becomes 2, 4 becomes 1, and every other value becomes 0. For example, 4
            // gives "NMODE=1".
            if (NMode != null && !NMode.IsNull && NMode.Value.HasValue)
            {
                switch ((int)NMode.Value)
                {
                    case -2:
                        NMode.Value = 2;
                        break;
                    case 4:
                        NMode.Value = 1;
                        break;
                    default:
                        NMode.Value = 0;
                        break;
                }
                param = "NMODE=" + NMode.Value;
            }
            else
            {
                // Without a bound mode, the tblmode parameter value goes into the string
                // unchanged, while NMode receives its parsed number or 0. For example, "3" gives
                // "NMODE=3" and NMode 3, and "x" gives "NMODE=x" but NMode 0.
                var modeParam = scriptState.BankOperation.Parameters.FirstOrDefault(p => p.Name == "tblmode");

                param = modeParam != null ? "NMODE=" + modeParam.Value : string.Format("NMODE={0}", 0);

                decimal tmp;
                NMode = modeParam != null && decimal.TryParse(modeParam.Value, out tmp) ? new NumberWrapper(tmp) : new NumberWrapper(0);
            }

            if (Mode == RejectWorkingMode.Processing)
            {
                // PRID is preferred when positive, otherwise OPID. This runs before the filter
                // loop, so opidlist fills Opid only when this left it empty.
                Opid = scriptState.PRID > 0 ? scriptState.PRID : scriptState.OPID;
            }

            // Any parameter whose name does not contain tblmode switches to filter mode. Names not
            // handled by the switch are skipped.
            if (scriptState.BankOperation.Parameters.Any(p => !p.Name.Contains("tblmode")))
            {
                foreach (var item in scriptState.BankOperation.Parameters.Where((p) => !p.Name.Contains("tblmode")))
                {
                    string name = item.Name;
                    string value = item.Value;

                    bool not = false;

                    // A leading "~" negates the filter. It is stripped, and the condition gets the
                    // ^R suffix. For example, strflist "~5,7" adds ";ID^R=5,7".
                    if (value.StartsWith("~"))
                    {
                        value = value.Remove(0, 1);
                        not = true;
                    }

                    switch (name)
                    {
                        case "strflist":
                            param += not ? ";ID^R=" + value : ";ID=" + value;
                            break;
                        case "psfllist":
                            // In Processing mode the card program and status filters always use
                            // ^R, whether or not "~" was given.
                            param += Mode == RejectWorkingMode.Processing || not ? ";CARDPROG^R=" + value
                                                                                    : ";CARDPROG=" + value;
                            break;
                        case "scdelist":
                            param += Mode == RejectWorkingMode.Processing || not ? ";STATUS^R=" + value
                                                                                    : ";STATUS=" + value;
                            break;
                        case "opidlist":
                            if (!Opid.HasValue && Mode == RejectWorkingMode.Processing)
                            {
                                try
                                {
                                    // A non-numeric opidlist leaves Opid null, but the raw value
                                    // is still added as the POPID condition.
                                    Opid = System.Convert.ToDecimal(value);
                                }
                                catch (System.FormatException)
                                {
                                    Opid = null;
                                }
                            }

                            param += not ? ";POPID^R=" + value
                                            : ";POPID=" + value;
                            break;
                        default:
                            continue;
                    }
                }

                // Explicit filters set FilterBehavior to 0.
                FilterBehavior = new NumberWrapper(0);
            }
            else
            {
                // Without filter parameters, the IDs come from the operation documents.
                if (scriptState.OperationDocuments.Any())
                {
                    if (scriptState.OperationDocuments.Count > 1)
                    {
                        string value = string.Empty;

                        // Only documents of type 1187 count; their IDs are joined with commas.
                        foreach (var item in scriptState.OperationDocuments.Where((i) => i.PrimaryObjectTypeID == 1187))
                        {
                            value = string.IsNullOrEmpty(value) ? item.PrimaryObjectID.ToString() : value + "," + item.PrimaryObjectID;
                        }

                        // When no document has type 1187, no ID is added and FilterBehavior
                        // becomes 1. For example, type 1187 documents with IDs 10 and 11 add
                        // ";ID=10,11".
                        if (!string.IsNullOrEmpty(value)) {
                            param += ";ID=" + value;
                            FilterBehavior = new NumberWrapper(0);
                        } else {
                            FilterBehavior = new NumberWrapper(1);
                        }

                    }
                    else
                    {
                        var opDoc = scriptState.OperationDocuments[0];

                        // A single document of another type adds nothing and leaves FilterBehavior
                        // as it was.
                        if (opDoc.PrimaryObjectTypeID == 1187)
                        {
                            param += ";ID=" + opDoc.PrimaryObjectID;
                            // A non-positive ID is still added, but FilterBehavior becomes 1.
                            FilterBehavior = opDoc.PrimaryObjectID > 0 ? new NumberWrapper(0) : new NumberWrapper(1); ;
                        }
                    }
                }
                else
                {
					// With neither filters nor documents, FilterBehavior is 1.
					FilterBehavior = new NumberWrapper(1);
                }
            }

            // For example, bound mode -2 plus strflist "~5" returns "NMODE=2;ID^R=5".
            return param;
        }
		#endregion
	}
}
