/*
 * Edits one general report parameter. The constructor takes the report object from GetReport(-1)
 * and marks it for editing. It then finds the parameter by Id or creates a new one and adds it to
 * the report, and validates it on both paths. IsReadOnly locks developer-owned parameters for
 * users who are not developers and also disables OK. OK saves the parameter in a transaction,
 * terminates the activity on commit, and on failure rolls back and shows the error.
 */
using System;
using System.Collections.Generic;
using ICSharpCode.AvalonEdit.CodeCompletion;
using QUARATOR.AvalonEdit.Description;
using QUARATOR.Activity.Core;
using QUARATOR.Business.TypeManager.Report;

using QUARATOR.Common;
using QUARATOR.ViewModel.Core;
using QUARATOR.Collection.Builder;
using QUARATOR.Controls.Xaml;

namespace QUARATOR.ReportGeneration
{
    public class EditGeneralParameterViewModel : RBaseEditablePhaseViewModel
    {
        public EditGeneralParameterViewModel(IVisualActivity Activity, decimal Id):base(Activity)
        {
            Report = CydaLixReport.GetReport(-1);
            Report.ForEdit = true;
            // An Id above zero opens an existing parameter; zero or a negative Id creates a new
            // one.
            if (Id > 0)
            {  
                _parameter = Report.Parameters.FindByID(Id);                
                // For example, a parameter flagged IsDevelopers opened by a user who is not a
                // developer becomes read-only; any other combination stays editable.
                if (_parameter.IsDevelopers && !REnvironment.Current.IsDeveloper)
                {                   
                    IsReadOnly = true;
                }
                else 
                {
                    IsReadOnly = false;
                }
            }
            else
            {
                _parameter = new RReportParameter(Report);
                IsReadOnly = false;
                _parameter.IsDevelopers = false;
                // The new parameter joins the report's collection at once, so the report that is
                // later checked for NeedToSave already contains it.
                Report.Parameters.Add(_parameter);
            }
            _parameter.ValidateProp();
        }
        private RReportParameter _parameter;

        private CydaLixReport Report;

        public RReportParameter Parameter
        {
            get
            {
                return _parameter;
            }
            set
            {
                _parameter = value;
            }
        }

        public Dictionary<string, ICompletionData> FieldsDescription
        {
            get
            {
                return DescriptionDataDictionary.Descriptions;
            }
        }

        /// <summary>
        /// Starts as true; the constructor always overwrites it on both paths.
        /// </summary>
        private bool _isReadOnly = true;
        public bool IsReadOnly
        {
            get
            {
                return _isReadOnly;
            }
            set
            {
                _isReadOnly = value;
                RaisePropertyChanged(() => IsReadOnly);
            }
        }

        public bool IsDeveloper
        {
            get
            {
                return REnvironment.Current.IsDeveloper;
            }
        }

        private List<CYDALIXParameterType> _avaiableTypes;
        public List<CYDALIXParameterType> AvaiableTypes
        {
            get
            {
                // Built on first read and reused afterwards; it offers String, Number and Date in
                // that order.
                if (_avaiableTypes == null)
                {
                    _avaiableTypes = new List<CYDALIXParameterType>();
                    _avaiableTypes.Add(CYDALIXParameterType.String);
                    _avaiableTypes.Add(CYDALIXParameterType.Number);
                    _avaiableTypes.Add(CYDALIXParameterType.Date);
                }
                return _avaiableTypes;
            }
        }

        protected override void OnOkCommand()
        {
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                try
                {
                    // The activity is terminated only after Commit succeeds, so after a failed
                    // save the editor stays open with its changes.
                    provider.BeginTransaction(ScriptState);
                    Parameter.Save(provider);
                    provider.Commit();
                    Activity.Terminate();
                }
                catch (Exception e)
                {
                    provider.Rollback();
                    REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка сохранения общего параметра", e));
                }
            }
        }

        protected override bool OnCanOkCommand()
        {
            // OK is allowed only when the parameter is editable, the report exists and needs
            // saving, and OldValidate passes.
            if (IsReadOnly)
            {
                return false;
            }
            bool result = false;
            if (Report != null && Report.NeedToSave)
            {
                result = Parameter.OldValidate();
            }
            return result;
        }
    }
}
