/*
 * Shows or skips a report's parameter form for the current operation and saves the values entered.
 * Report loads lazily by name and fills _sqlCollection. GetViewModel seeds that collection from
 * the bank operation's parameters and the incoming serialized string, then decides whether a form
 * is needed. Without a form, the values are saved at once and OnStarted terminates the activity;
 * with one, the form's Next and Close events end it. Save writes the parameters back into
 * SerializatedString, and optionally through SetN14, inside one transaction. OnTerminating turns a
 * cancel into an error chosen by CancelMode.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using QUARATOR.Activity.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection;
using QUARATOR.Collection.Builder;
using QUARATOR.Common;
using QUARATOR.Controls.Xaml;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.PresentationCore;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.CoreActivities.InputOperParam
{
    public class InputOperParamActivity : RBasePhaseActivity
    {
        static InputOperParamActivity()
        {
            // A static constructor, so RResourceDictionary.Init runs once, before the type is
            // first used.
            RResourceDictionary.Init();
        }
        CydaLixReport _report;
        public CydaLixReport Report
        {
            get
            {
                // Loaded once. The call also fills _sqlCollection through the ref argument, so
                // Report must be read before _sqlCollection is used, as GetViewModel and OnGetView
                // do.
                if (_report == null)
                {
                    // A name holding no value stops with an error naming the phase and operation
                    // types.
                    if (ReportName.IsNull)
                    {
                        throw new Exception("Не задано имя отчета в этапе " + ScriptState.PHTP + " операция  " + ScriptState.OPTP);
                    }
                    _report = ReportHelper. GetReport(ReportName.Value, ref _sqlCollection);
                }
                return _report;
            }
        }

        [ActivityParameter(AlternativeName = "ИмяОтчета")]
        public StringWrapper ReportName { get; set; }

        BoolWrapper _show;
        [ActivityParameter(AlternativeName = "ПоказыватьФормуИзмененияПараметров")]
        public BoolWrapper Show
        {
            get
            {
                // Only a null wrapper triggers this default; a null-valued wrapper is kept, and
                // GetViewModel treats it as "show".
                if (_show == null)
                {
                    _show = new BoolWrapper(true);
                }
                return _show;
            }
            set { _show = value; }
        }

        StringWrapper _serializatedString;
        [ActivityParameter(AlternativeName = "СериализованныеПараметрыОтчета")]
        public StringWrapper SerializatedString
        {
            get
            {
                if (_serializatedString == null)
                {
                    _serializatedString = new StringWrapper();
                }
                return _serializatedString;
            }
            set { _serializatedString = value; }
        }


        StringWrapper _header;
        [ActivityParameter(AlternativeName = "ЗаголовокОкнаЭтапа")]
        public StringWrapper Header
        {
            get
            {
                if (_header == null)
                {
                    _header = new StringWrapper();
                }
                return _header;
            }
            set { _header = value; }
        }

        StringWrapper _cancelMode;
        [ActivityParameter(AlternativeName = "ЧтоДелатьПоОтмена")]
        public StringWrapper CancelMode
        {
            get
            {
                if ((_cancelMode == null) || _cancelMode.IsNull)
                {
                    _cancelMode = new StringWrapper("USER_BREAK"); // значение по умолчанию
                }
                return _cancelMode;
            }
            set { _cancelMode = value; }
        }


        BoolWrapper _showCheckBoxes;
          [ActivityParameter(AlternativeName = "Показывать_В_форме_CheckBox_ы")]
        public BoolWrapper ShowCheckBoxes
        {
            get
            {
                if ((_showCheckBoxes == null) || _showCheckBoxes.IsNull)
                {
                    _showCheckBoxes = new BoolWrapper(false); // значение по умолчанию
                }
                return _showCheckBoxes;
            }
            set { _showCheckBoxes = value; }
        }

          BoolWrapper _saveParamInN14;
          [ActivityParameter(AlternativeName = "СохранятьПараметры")]
          public BoolWrapper SaveParamInN14
          {
              get 
              {
                  if ((_saveParamInN14 == null) || _saveParamInN14.IsNull)
                  {
                      _saveParamInN14 = new BoolWrapper(true);
                  }
                  return _saveParamInN14;
              }
              set { _saveParamInN14 = value; }
          }

        /// <summary>
        /// True when a form is to be shown; GetViewModel sets it, and OnStarted terminates
        /// immediately when it is false.
        /// </summary>
        bool ok = true;
        bool _showFormIfNess;
        internal bool ShowFormIfNess
        {
            get { return _showFormIfNess; }
            set { _showFormIfNess = value; }
        }
        /// <summary>
        /// Starts true, so any termination that bypasses Next or the no-form save counts as a
        /// cancel.
        /// </summary>
        internal bool UserCancel = true;

        FrameworkElement _form;
        ParameterViewModelBase _paramViewModel;
        CYDALIXCollection _sqlCollection;
        /// <summary>
        /// Filled by CanSave with the names of required parameters that lack values, for the error
        /// message.
        /// </summary>
        List<string> _doNotCompleteParamList = new List<string>();

        public InputOperParamActivity(IScriptState scriptState) : base(scriptState)
        {
        }

        protected override IView OnGetView()
        {
            // Reading Report here loads it, and _sqlCollection, if not yet done; check boxes are
            // off unless the parameter says otherwise.
            _form = ReportHelper.GetFilterElement(Report, ShowCheckBoxes.Value ?? false);

            if (_form == null)
            {
                // A report with no form markup stops the phase with an error.
                throw new Exception("В отчете \"" + ReportName.Value + "\" Не задан Xaml");
            }
            

            return _form == null ? base.OnGetView() : ReportHelper.SetIViewAsRoot(_form);
        }

        protected override IViewModel OnGetViewModel()
        {
            return ParamViewModel;
        }

        private IViewModel ParamViewModel
        {
            get
            {
                // Built once. A failure is recorded as SYS_ERROR and a plain view model is
                // returned without caching, so a later read tries again.
                if (_paramViewModel == null)
                {
                    try
                    {
                        _paramViewModel = GetViewModel();
                    }
                    catch (Exception e)
                    {
                        ScriptState.AddError("SYS_ERROR", e.Message);
                        return new RBasePhaseViewModel(this);
                    }
                }
                return _paramViewModel;
            }
        }

        private ParameterViewModelBase GetViewModel()
        {

            // A null-valued Show counts as true.
            bool show = (((Show != null) && (Show.IsNull || Show.Value.Value)));

            CydaLixReport report = Report;

            ParameterViewModelBase viewModel = ParameterViewModelHelper.MadeViewModel_(this, _sqlCollection);
            viewModel.CloseEvent += ParamViewModel_CloseEvent;
            viewModel.NextEvent += ParamViewModel_NextEvent;

            IBankOperation bo = ScriptState.BankOperation;
            IBankOperationParametersCollection boParCol = bo.Parameters;
            // Operation parameters are applied before the serialized string; swapping these two
            // steps changes which source is applied last.
            if (boParCol.Count > 0)
            {
                ParameterViewModelHelper.SetObjectParamFromInputParamCollection(boParCol, _sqlCollection.Parameters);

            }


            if ((SerializatedString != null) && (!string.IsNullOrEmpty(SerializatedString.Value)))
            {
                ParameterExt.ParseParametersString(_sqlCollection, SerializatedString.Value, false);
            }



            ok = show;

            // With ShowFormIfNess the explicit Show flag is overridden, and the form is needed
            // only when HazNotHidedParam is true.
            if (ShowFormIfNess)
            {
                ok = _sqlCollection.Parameters.HazNotHidedParam;
            }

            // No form: the values are accepted as they stand and saved if every required parameter
            // is complete. Otherwise the missing names go into an exception, which ParamViewModel
            // records as SYS_ERROR.
            if (!ok)
            {
                UserCancel = false;
                if (CanSave())
                {
                    Save();
                }
                else
                {
                    string notCompleteParams = "Не установлены обязательные параметры:\n";
                    foreach (string param in _doNotCompleteParamList)
                        notCompleteParams += param + "\n";


                    throw new Exception("В отчете \"" + ReportName.Value + "\" \n" + notCompleteParams);
                }
            }
            else
            {
                // The form title comes from Header when set, otherwise from the script's title.
                if ((Header != null) && (!Header.IsNull))
                {
                    viewModel.Title = Header.Value;
                }
                else
                {
                    viewModel.Title = ScriptState.Title;

                }
            }

            return viewModel;
        }

        protected override void OnStarted()
        {
            base.OnStarted();
            // Recorded errors, including a failed view-model build, and a run that needs no form
            // both end the activity right after start.
            if (ScriptState.ErrorCollection.Count != 0)
            {
                Terminate();
            }
            else
            {
                if (!ok)
                {
                    Terminate();
                }

            }
            // Uses the cached view model, or builds one only when no errors exist, so a failed
            // build is not retried; the run-without-filter option is then turned off on it.
            ParameterViewModelBase startedVm = _paramViewModel ?? (ScriptState.ErrorCollection.Count == 0 ? ParamViewModel as ParameterViewModelBase : null);
            if (startedVm != null)
                startedVm.UserSettingAdapter.EnableRunWithOutFilter = false;
        }

        void CaveXAML_Click(object sender, EventArgs e)
        {

            // Lets the user save the report's form markup to a .Xaml file picked in a save dialog.
            System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog();
            dlg.Filter = "Xaml|*.Xaml";
            dlg.RestoreDirectory = true;

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                string xml = Report.AnyFormXAML;

                File.WriteAllText(dlg.FileName, xml);
            }


        }

        void ParamViewModel_NextEvent(object sender, EventArgs e)
        {
            // Clearing UserCancel first keeps OnTerminating from adding a cancel error; values are
            // saved before the activity ends.
            UserCancel = false;
            Save();
            Terminate();
        }

        void ParamViewModel_CloseEvent(object sender, EventArgs e)
        {
            UserCancel = true;
             Terminate();
        }

        protected override void OnTerminating()
        {
            REnvironment.Current.Protocol.PutDebugMessage("CancelMode= " + CancelMode.Value + "  UserCancel=" + UserCancel);
            // Adapter links are removed only when a parameter view model was actually built.
            if (_paramViewModel != null)
            {
                ParameterViewModelBase vm = _paramViewModel as ParameterViewModelBase;
                if (vm != null)
                {
                    QUARATOR.Controls.Xaml.EditParameter.RParameterAdapter.RemoveOldLinks();
                }
            }
            // A cancel becomes an error chosen by CancelMode, compared after ToUpper, so
            // "back_to_prev_phase" gives BACK_TO_PREV_PHASE; any other text throws and lists the
            // accepted values.
            if (UserCancel)
            {
                IError err;
                if ((CancelMode == null) || (CancelMode.IsNull))
                {
                    err = RError.USER_BREAK;
                }
                else
                {
                    switch (CancelMode.Value.ToUpper())
                    {
                        case "USER_BREAK":
                            err = RError.USER_BREAK;
                            break;
                        case "USER_CANCEL":
                            err = RError.USER_CANCEL;
                            break;
                        case "BACK_TO_PREV_PHASE":
                            err = RError.BACK_TO_PREV_PHASE;
                            break;
                        default:
                            throw new Exception("не  разобрал " + CancelMode.Value + Environment.NewLine +
                                                "Возможные значения: " + Environment.NewLine +
                                                "USER_CANCEL" + Environment.NewLine +
                                                "USER_BREAK" + Environment.NewLine +
                                                "BACK_TO_PREV_PHASE"
                                                );
                    }
                }
                // This added error, together with UserCancel, is what GenerateOperDocumentsModel
                // checks before going on.
                ScriptState.ErrorCollection.Add(err);
            }
            // Every error in the collection, not only the one added here, goes to the debug
            // protocol.
            string errString = "ErrorCollection=" + Environment.NewLine;
            foreach (IError err in ScriptState.ErrorCollection)
            {
                errString += err.Text + Environment.NewLine;
            }
            REnvironment.Current.Protocol.PutDebugMessage(errString);
            base.OnTerminating();
        }

        private bool CanSave()
        {
            // The list is rebuilt on each call so no stale names remain; the result is true only
            // when NotCompleteParametersList is empty.
            _doNotCompleteParamList.Clear();
            foreach (var sqlParam in _sqlCollection.NotCompleteParametersList)
                _doNotCompleteParamList.Add(sqlParam.Name);

            if (_doNotCompleteParamList.Count == 0)
                return true;

            return false;
        }

        void setN14(IRSaveProvider provider, CydaLixParameter cydaLixParameter)
{
   // A date is stored only when its first value is a set DateTime, formatted with
   // DateTimeFormatForN14. A number is stored as Protocol with one value and as Variable with
   // several. Every other type is stored as Variable.
   switch (cydaLixParameter.ParameterType)
   {
       case RPrimitiveTypes.Date:
           if (cydaLixParameter.Values.Count > 0)
           {
                // The as cast yields null for a non-date value, and then nothing is stored.
                DateTime? dt = cydaLixParameter.Values[0] as System.Nullable<System.DateTime>;
                if (dt.HasValue)
               {
                   string tmpString = dt.Value.ToString(ParameterExt.DateTimeFormatForN14);
                   ScriptState.SetN14(provider, cydaLixParameter.Name,
                                             tmpString, TypeOfParameter.Date);
               }
          }
           break;
       case RPrimitiveTypes.Number:
           TypeOfParameter t = TypeOfParameter.Protocol;
           if (cydaLixParameter.Values.Count > 1)
           {
               t = TypeOfParameter.Variable;
           }
           ScriptState.SetN14(provider, cydaLixParameter.Name,
                                     cydaLixParameter.Values.ToString(), t);
           break;
       default:
           ScriptState.SetN14(provider, cydaLixParameter.Name,
                                     cydaLixParameter.Values.ToString(), TypeOfParameter.Variable);
           break;
   }

}
        private void Save()
        {
            using (IRSaveProvider provider = QUARATOR.Common.REnvironment.Current.SaveProviderPool.GetProvider())
            {
                // Locking the provider object serializes this transaction against any other code
                // that locks the same pooled provider.
                lock (provider)
                {
                    provider.BeginTransaction(ScriptState);
                    try
                    {
                        string paramStr = ParameterExt.GetParametersString(this._sqlCollection);
                        // An empty result keeps the previous serialized string rather than
                        // clearing it.
                        if (!string.IsNullOrEmpty(paramStr))
                        {
                            SerializatedString.Value = paramStr;
                        }

                        if (SaveParamInN14.Value == true)
                        {
                            foreach (CydaLixParameter p in this._sqlCollection.Parameters)
                            {
                                // Parameters with IsSign set are skipped.
                                if (!p.IsSign)
                                {
                                    setN14(provider, p);
                                }
 
                            }

                        }

                        // Commit comes only after all writes, so a failure anywhere rolls back
                        // every SetN14 write together.
                        provider.Commit();

                    }
                    catch (RGeneralException e)
                    {
                        // Each inner error is listed with its IsError flag in one SYS_ERROR entry.
                        // Nothing is rethrown, so callers see the failure only through the error
                        // collection.
                        StringBuilder sb = new StringBuilder();
                        foreach (IError err in e.ErrorCollection)
                        {
                            sb.AppendFormat("{0} ошибка='{1}' {2}", err.Text, err.IsError, Environment.NewLine);
                        }
                        ScriptState.AddError("SYS_ERROR",
                                             sb.ToString());
                        provider.Rollback();
                    }
                    catch (Exception e)
                    {

                        ScriptState.AddError("SYS_ERROR",
                                             e.Message);
                        provider.Rollback();

                    }

                }

            }

        }

    }





}
