/*
 * Builds a credit-request screen: OnGetView supplies the view, and OnGetViewModel reads this
 * activity's optional parameters and passes them to a new CreditRequestModel. The model is created
 * on the application's UI thread. The first three parameters use lazy getters and never return
 * null. The last three are auto-properties that may be null, so each is null-checked before use.
 */
using System;
using System.Linq;
using QUARATOR.Activity.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;
using QUARATOR.Core;
using QUARATOR.Client.Server.Interfaces;

namespace QUARATOR.Agree.CreditRequest
{
    public class CreditRequestActivity : RBasePhaseActivity
    {
        #region Parameters
        StringWrapper selectAreeTypeReport;
        [ActivityParameter(
               AlternativeName = "ОтчетВыборПродукта"
            )]
        virtual protected StringWrapper SelectAreeTypeReport
        {
            // Creating an empty wrapper on first read lets callers skip the null check, but IsNull
            // must still be tested before reading Value.
            get { return selectAreeTypeReport ?? (selectAreeTypeReport = new StringWrapper()); }
            set { selectAreeTypeReport = value; }
        }


        StringWrapper paramReport;
        [ActivityParameter(
            AlternativeName = "СтрокаПараметровОтчета"
            )]
        public StringWrapper ParamReport
        {
            get { return paramReport ?? (paramReport = new StringWrapper()); }
            set { paramReport = value; }
        }

        NumberWrapper _reqrestID;
        [ActivityParameter(
            AlternativeName = "ИдентификаторСозданнойЗаявки"
         )]
        public NumberWrapper ReqrestID
        {
            get { return _reqrestID ?? (_reqrestID = new NumberWrapper()); }
            set { _reqrestID = value; }
        }

        [ActivityParameter(
            AlternativeName = "ПоказыватьВкладкуДопинформации"
        )]
        public BoolWrapper ViewDopInfo
        {
            get;
            set;
        }

        [ActivityParameter(
               AlternativeName = "ИсползоватьПользователькуюВалидацию"
           )]
        public BoolWrapper UsingUserValidate
        {
            get;
            set;
        }

        [ActivityParameter(
        AlternativeName = "ИдентификаторКлиента"
        )]
        public NumberWrapper ClientId
        {
            get;
            set;
        }

        #endregion

        public CreditRequestActivity(IScriptState scriptState)
          : base(scriptState)
        {
        }

        protected override IView OnGetView()
        {
            return new CreditRequestView();
        }

        protected override IViewModel OnGetViewModel()
        {
            CreditRequestModel vm = null;
            // Invoke blocks until the lambda finishes on the UI dispatcher, so vm is already
            // assigned when it is returned below.
            System.Windows.Application.Current.Dispatcher.Invoke(
            System.Windows.Threading.DispatcherPriority.Normal,
             new System.Threading.ThreadStart(() =>
             {
                 // Unset string parameters fall back to empty strings, so the model always
                 // receives non-null text.
                 string selectAreeType = String.Empty;
                 if (!this.SelectAreeTypeReport.IsNull)
                 {
                     selectAreeType = this.SelectAreeTypeReport.Value;
                 }

                 string paramRep = string.Empty;
                 if (!this.ParamReport.IsNull)
                 {
                     paramRep = ParamReport.Value;
                 }

                 if (this.ClientId != null && !this.ClientId.IsNull)
                     paramRep = !paramRep.Contains("ИдентификаторКлиента =") ? paramRep + ";ИдентификаторКлиента = " + (long)ClientId.Value.Value : paramRep;

                 vm = new CreditRequestModel(this, selectAreeType, paramRep);

                 // Unset boolean parameters leave the model's own default for that flag unchanged.
                 if (this.UsingUserValidate != null && !this.UsingUserValidate.IsNull)
                 {
                     vm.UsingUserValidate = this.UsingUserValidate.Value.Value;
                 }

                 if (this.ViewDopInfo != null && !this.ViewDopInfo.IsNull)
                 {
                     vm.IsViewDopInfo = this.ViewDopInfo.Value.Value;
                 }

                 // The client id reaches the model twice: once embedded in the report string and
                 // once through this property.
                 if (this.ClientId != null && !this.ClientId.IsNull)
                 {
                     vm.ClientId = this.ClientId.Value.Value;
                 }
             }));
            return vm;
        }
    }
}
