/*
 * Shows the currency operations of one register as a data grid report. OnGetViewModel prepares the
 * report and its SQL collection first and passes both into CurrencyOperationReportViewModel.
 * OnStarting then fixes the report name and builds a window header from the register when none is
 * given. It also defaults the filter behaviour and feeds the register ID and the read-only and
 * client-editing flags into the view model before the base start.
 */
namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using QUARATOR.Activity.Core;
    using QUARATOR.Collection; using QUARATOR.Collection.Builder;
    using QUARATOR.Core;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.CoreActivities.DataGrid;
    using QUARATOR.Business.Core;
    using QUARATOR.Business.Financial.OperationDocuments;
    using QUARATOR.Common;
    using QUARATOR.Financial.DALDAVEL.Applications.ViewModels;
    using QUARATOR.ViewModel.Core;

    public class CurrencyOperationReportActivity : DataGridActivity
    {
        private NumberWrapper objLOID;
        private BoolWrapper bEditAttributeClient;
        private BoolWrapper bIsReadOnly;

    public CurrencyOperationReportActivity(IScriptState scriptState) : 
            base(scriptState)
        {
            return;
        }

        /// <summary>
        /// SetReportAndCollection must run before the view model is built, because SqlCollection
        /// and Report are handed to its constructor.
        /// </summary>
        protected override IViewModel OnGetViewModel()
        {
            this.SetReportAndCollection();
            base.dataGridViewModel = new CurrencyOperationReportViewModel(this, base.SqlCollection, base.Report);
            return base.OnGetViewModel();
        }
    
    [ActivityParameter(AlternativeName="ИДРеестра")]
        public NumberWrapper ReestrID
    {
    get
        {
            if (null == objLOID)
            {
                objLOID = new NumberWrapper();
            }
    
            return objLOID;
        }
        set
        {
            objLOID = value;
        }
    }

    [ActivityParameter(AlternativeName="ТолькоПросмотр")]
        public BoolWrapper IsReadOnly
    {
    get
        {
            if (null == bIsReadOnly)
            {
                bIsReadOnly = new BoolWrapper();
            }
    
            return bIsReadOnly;
        }
        set
        {
            bIsReadOnly = value;
        }
    }

    [ActivityParameter(AlternativeName="РедактированиеПараметровКлиентаБанка")]
        public BoolWrapper EditAttributeClient
    {
    get
        {
            if (null == bEditAttributeClient)
            {
                bEditAttributeClient = new BoolWrapper();
            }
    
            return bEditAttributeClient;
        }
        set
        {
            bEditAttributeClient = value;
        }
    }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity"), SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        protected override void OnStarting(IActivityParameters parameters)
        {
            if (Equals(base.ReportName, null))
            {
                base.ReportName = new StringWrapper();
            }
            // The report name is set to ListCurOper whatever value the parameter had.
            base.ReportName.Value = "ListCurOper";
            // A header is built only when none was supplied and ИДРеестра has a value, from the
            // register's NextNumber, BeginDate and employee name, giving text such as "Реестр
            // валютных операций №12 от <short date> (<employee name>)".
            if ((this.PhaseWindowHeader == null) && (this.ReestrID.Value != null))
            {
                this.PhaseWindowHeader = new StringWrapper();
                RCurrencyOperationReestr reestr = new RCurrencyOperationReestr {
                    ID = this.ReestrID.Value.Value
                };
                StringWrapper phaseWindowHeader = this.PhaseWindowHeader;
                object[] headerParts = new object[] { "Реестр валютных операций №", reestr.NextNumber, " от ", reestr.BeginDate.ToShortDateString(), " (", reestr.Employee.Name, ")" };
                phaseWindowHeader.Value = string.Concat(headerParts);
            }
            // A missing wrapper or a null filter behaviour value defaults to 0.
            if (Equals(this.FilterBehavior, null))
            {
                this.FilterBehavior = new NumberWrapper();
            }
            if (this.FilterBehavior.IsNull)
            {
                this.FilterBehavior.Value = new decimal?(0M);
            }
            ((CurrencyOperationReportViewModel) base.ViewModel).FilterViewModel.ParameterCollection.GetByName("ИдРеестра", false).Value = this.ReestrID.Value.ToString();
            ((CurrencyOperationReportViewModel) base.ViewModel).IsReadOnly = this.IsReadOnly.Value.HasValue && this.IsReadOnly.Value.Value;
            ((CurrencyOperationReportViewModel) base.ViewModel).EditAttributeClient = this.EditAttributeClient.Value.HasValue && this.EditAttributeClient.Value.Value;
            // The base start runs after these values are in place.
            base.OnStarting(parameters);
        }
    }
}
