/*
 * Collects the inputs for one depended-parameter label in a dialog. The constructor keeps the base
 * parameter and offers the other parameters as choices. The bound properties DependedParameter,
 * Token, Condition and ConditionField take the user's entries, and OK turns them into a
 * Formula-type RDependedParameterLabel stored in DependedLabel. Validation messages are kept per
 * property and exposed through IDataErrorInfo, with AddError and RemoveError raising the
 * notifications that make bindings re-read them. ParentWindow has to be assigned before OK or
 * Close runs, because both call Close on it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using QUARATOR.Controls.Xaml;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using QUARATOR.Business.TypeManager.Report;
using System.Linq.Expressions;
using System.ComponentModel;

namespace QUARATOR.ReportGeneration
{
    public class AddDependensLabelDialogViewModel : RBaseEditableViewModel, IDataErrorInfo
    {
        private List<RReportParameter> parameters = new List<RReportParameter>();
        /// <summary>
        /// Holds at most one message per property name; a second message for the same name replaces
        /// the first.
        /// </summary>
        protected Dictionary<string, string> errors = new Dictionary<string, string>();
        internal Window ParentWindow { get; set; }
        public List<RReportParameter> Parameters
        {
            get
            {
                return parameters;
            }
            set
            {
                parameters = value;
            }
        }

        private RReportParameter dependedParameter;
        public RReportParameter DependedParameter
        {
            get { return dependedParameter; }
            set { dependedParameter = value; RaisePropertyChanged(() => DependedParameter); }
        }

        private RReportParameter baseParameter;
        public RReportParameter BaseParameter
        {
            get { return baseParameter; }
            set { baseParameter = value; }
        }

        private RDependedParameterLabel dependedLabel;
        public RDependedParameterLabel DependedLabel
        {
            get { return dependedLabel; }
            set { dependedLabel = value; }
        }

        private string token;
        public string Token
        {
            get { return token; }
            set { token = value; RaisePropertyChanged(() => Token); }
        }

        private string condition;
        public string Condition
        {
            get { return condition; }
            set { condition = value; RaisePropertyChanged(() => Condition); }
        }

        private string conditionField;
        public string ConditionField
        {
            get { return conditionField; }
            set { conditionField = value; RaisePropertyChanged(() => ConditionField); }
        }

        public AddDependensLabelDialogViewModel(IEnumerable<RReportParameter> Params, RReportParameter BaseParameter)
            : base(null)
        {
            baseParameter = BaseParameter;
            foreach (RReportParameter param in Params)
            {
                // The base parameter is left out, so it never appears among the parameters that
                // can depend on it.
                if (!param.Equals(BaseParameter))
                {
                    parameters.Add(param);
                }
            }
        }

        protected override void OnCloseCommand()
        {
            ParentWindow.Close();
        }

        protected override void OnOkCommand()
        {
            // Uses the base parameter passed to the constructor, or the one set afterwards
            // through BaseParameter.
            DependedLabel = new RDependedParameterLabel(baseParameter, DependedParameter, Token, Condition, ConditionField, RParameterRelatationType.Formula);
            ParentWindow.Close();
        }

        public void AddError(string PropertyName, string Error)
        {
            // When a message replaces an existing one, no change notification is raised; only a
            // newly added key raises Error and the property itself.
            if (errors.ContainsKey(PropertyName))
            {
                errors[PropertyName] = Error;
            }
            else
            {
                errors.Add(PropertyName, Error);
                RaisePropertyChanged("Error");
                RaisePropertyChanged(PropertyName);
            }
        }

        public void RemoveError(string PropertyName)
        {
            if (errors.ContainsKey(PropertyName))
            {
                errors.Remove(PropertyName);
                RaisePropertyChanged(PropertyName);
                RaisePropertyChanged("Error");
            }
        }

        #region IDataErrorInfo Members

        /// <summary>
        /// Joins every message, each followed by a newline, so two errors "A" and "B" give "A",
        /// newline, "B", newline; with no errors the result is an empty string.
        /// </summary>
        public string Error
        {
            get
            {
                string error = string.Empty;
                foreach (string key in errors.Keys)
                {
                    error += errors[key] + Environment.NewLine;
                }
                return error;
            }
        }

        /// <summary>
        /// Returns an empty string for a property with no entry, which WPF validation reads as no
        /// error.
        /// </summary>
        public string this[string propertyName]
        {
            get
            {
                if (errors.ContainsKey(propertyName))
                {
                    return errors[propertyName];
                }
                return string.Empty;
            }
        }
        #endregion
    }
}
