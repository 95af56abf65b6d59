/*
 * Models the form for an OES about refusing to conclude a deal. In New mode it supplies a fresh
 * ROesRejectMakeAgreement and reports OesRejectMakeAgreement as its type, which also makes the
 * operation parameters visible in the base form. It exposes the reject date, reason and additional
 * information of the object's RejectInfo. Setting the date or the reason reruns CheckProperty,
 * which adds a temporary error for an unset reason on top of the base client-type check.
 */
using System;
using System.Collections.Generic;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels
{
    public class OesRejectMakeAgreementViewModel : OesRejectEventEditViewModel
    {

        /// <summary>
        /// Конструктор модели представления формы ОЭС по отказу от заключения сделки
        /// </summary>
        public OesRejectMakeAgreementViewModel(QUARATOR.Activity.Core.IActivity activity)
            : base(activity)
        {
        }

        public QUARATOR.FinancialMonitoring.Oes.ROesRejectMakeAgreement Oes
        {
            get
            {
                // A typed view over OesRejectBase; the as-cast returns null when the loaded object
                // is of another type.
                return this.OesRejectBase as QUARATOR.FinancialMonitoring.Oes.ROesRejectMakeAgreement;
            }
            set
            {
                this.OesRejectBase = value;
            }
        }

        protected override void CreateNewOes()
        {
            base.CreateNewOes();

            // Called from the base constructor in New mode, before this class's own constructor
            // body runs.
            Oes = new QUARATOR.FinancialMonitoring.Oes.ROesRejectMakeAgreement(true);
        }

        protected override QUARATOR.Core.RObjectStandardTypes OnGetOesType()
        {
            return QUARATOR.Core.RObjectStandardTypes.OesRejectMakeAgreement;
        }

        protected override void CheckProperty()
        {
            // Because the base constructor also calls this override, Oes and its RejectInfo must
            // already be available at that point.
            base.CheckProperty();

            // NotSet means no reason has been chosen yet, and it blocks saving through the
            // temporary error.
            if (SelectedRejectReason == QUARATOR.FinancialMonitoring.Oes.RejectMakeAgreementReason.NotSet)
            {
                AddError("SelectedRejectReason", new QUARATOR.Common.RError("TEXT", "Причина отказа должна быть задана"));
            }
            else
            {
                RemoveError("SelectedRejectReason");
            }
        }        
        

        /// <summary>
        /// Основные сведения - Дата отказа
        /// </summary>
        public DateTime RejectDate
        {
            get
            {
                return this.Oes.RejectInfo.RejectDate;
            }
            set
            {
                // CheckProperty is rerun after the date changes so the temporary errors stay
                // current.
                this.Oes.RejectInfo.RejectDate = value;
                CheckProperty();
                this.RaisePropertyChanged(() => this.RejectDate);
            }
        }

        /// <summary>
        /// Основные сведения - Список причин отказа
        /// </summary>
        public IDictionary<QUARATOR.FinancialMonitoring.Oes.RejectMakeAgreementReason, String> RejectMakeAgreementReasonList
        {

            get
            {
                return QUARATOR.Core.EnumUtility.GetDictionary<QUARATOR.FinancialMonitoring.Oes.RejectMakeAgreementReason>();
            }
        }
     
        public QUARATOR.FinancialMonitoring.Oes.RejectMakeAgreementReason SelectedRejectReason
        {
            get
            {
                // Reads straight from RejectInfo, so the form shows the reason that the loaded or
                // new object already holds.
                return this.Oes.RejectInfo.Reason;
            }
            set
            {
                this.Oes.RejectInfo.Reason = value;
                CheckProperty();
                this.RaisePropertyChanged(() => this.SelectedRejectReason);
            }
        }

        public String AdditionalInformation
        {
            get
            {
                // Free text with no check; it only raises a change notification.
                return Oes.RejectInfo.AdditionalInformation;
            }
            set
            {
                Oes.RejectInfo.AdditionalInformation = value;
                this.RaisePropertyChanged(() => this.AdditionalInformation);
            }
        }
    }
}
