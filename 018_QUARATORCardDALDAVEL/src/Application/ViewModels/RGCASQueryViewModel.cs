using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Money;
using QUARATOR.Card.DALDAVEL.Application.Activities;
using QUARATOR.Card.Model.Implementation;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Legal;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Card.DALDAVEL.Application.ViewModels
{
    /// <summary>
    /// Model of the screen of a query to the global card assistance service: the query and the mode
    /// the activity opens it in. A new or edited query is saved on OK with the card its number names.
    /// </summary>
    public class RGCASQueryViewModel : RBaseEditablePhaseViewModel
    {
        private IDictionary<string, string> _paymentSystems;

        public RGCASQueryViewModel(IActivity activity, ModeOfWork modeOfWork, RBaseGCASQuery gcasQuery)
            : base(activity)
        {
            ModeOfWork = modeOfWork;
            GcasQuery = gcasQuery;
            // OK validates and saves the query through VirtOnSave before the step ends.
            UseStandardUserConfirmFramework = true;
        }

        /// <summary>
        /// Режим работы
        /// </summary>
        public ModeOfWork ModeOfWork { get; private set; }

        /// <summary>
        /// Запрос в ГЧС
        /// </summary>
        public RBaseGCASQuery GcasQuery { get; private set; }

        /// <summary>The query is edited in the create and edit modes, only shown in the view mode.</summary>
        public bool IsEnabled
        {
            get { return ModeOfWork != ModeOfWork.View; }
        }

        /// <summary>
        /// Платежные системы: the query keeps the system's name (its PSFL), the list shows its text.
        /// </summary>
        public IDictionary<string, string> PaymentSystems
        {
            get
            {
                return _paymentSystems ?? (_paymentSystems = EnumUtility.GetDictionary<GSPaymentSystems>()
                    .ToDictionary(system => system.Key.ToString(), system => system.Value));
            }
        }

        /// <summary>Валюты требуемой суммы</summary>
        public IEnumerable<ICurrency> CurrencyList
        {
            get { return RCurrencyCollection.CurrencyCollection; }
        }

        /// <summary>
        /// Номер карты. A changed number drops the card found for the old one; the save looks the
        /// card up by the number.
        /// </summary>
        public string CardNumber
        {
            get { return GcasQuery == null ? null : GcasQuery.P002; }
            set
            {
                GcasQuery.P002 = value;
                GcasQuery.card = null;
                RaisePropertyChanged(() => CardNumber);
            }
        }

        /// <summary>The queries «from pull» (a replacement card, cash) name the pull card they take.</summary>
        public bool IsFromPull
        {
            get { return GcasQuery is RGCASReplacmentCardFromPullQuery || GcasQuery is RGCASQueryForCashFromPull; }
        }

        /// <summary>Номер карты из пула</summary>
        public string PullCardNumber
        {
            get
            {
                RGCASReplacmentCardFromPullQuery replacement = GcasQuery as RGCASReplacmentCardFromPullQuery;
                if (replacement != null)
                    return replacement.GetPullCardNumber();
                RGCASQueryForCashFromPull cash = GcasQuery as RGCASQueryForCashFromPull;
                return cash == null ? null : cash.GetPullCardNumber();
            }
            set
            {
                GcasQuery.SetPullCardNumber(value);
                RaisePropertyChanged(() => PullCardNumber);
            }
        }

        protected override bool OnCanOkCommand()
        {
            return base.OnCanOkCommand() && IsEnabled && GcasQuery != null && GcasQuery.NeedToSave;
        }

        /// <summary>
        /// Saves the query. Its check needs the card of the number entered: the query holds only the
        /// number when it is read or the number is changed, so the card is found here.
        /// </summary>
        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            if (GcasQuery.card == null && !string.IsNullOrEmpty(GcasQuery.P002))
            {
                GcasQuery.card = RCardBase.GetCardByNumber(GcasQuery.P002);
            }
            GcasQuery.Save(provider);
            base.VirtOnSave(provider, okCommandParam);
        }
    }
}
