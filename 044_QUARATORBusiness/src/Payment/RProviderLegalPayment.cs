/*
 * Exposes the recipient agent, the recipient point and the payer as related objects, and makes the
 * inherited ID properties derive from them. Each ID setter stores the raw ID in the base field and
 * clears the cached object. Each object getter then fetches the object lazily from that base ID.
 * Each ID getter returns the object's ID, or 0 (null for the payer) when there is none.
 */
using System;
using QUARATOR.Business.Client;
using QUARATOR.Business.Payment;
using QUARATOR.Business.BankTopology;
using QUARATOR.Common;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Accounting;

namespace QUARATOR.Business.Payment
{
    /// <summary>
    /// Штраф.
    /// </summary>
    public class RProviderLegalPayment : RBaseProviderLegalPayment
    {
        public RProviderLegalPayment() { Initialization(); }

        private void Initialization()
        {
        }

        #region Свойства

        #region Поля

        RPointOfService objRecipientAgent;
        RPointOfService objRecipientPoint;
        RHistoricalClient objPayer;

        #endregion

        internal override Decimal RecipientAgentID
        {
            get
            {
                // The ID comes from the object, not the base field, so assigning RecipientAgent
                // directly changes the reported ID while base.RecipientAgentID only seeds the lazy
                // fetch.
                return RecipientAgent != null ? RecipientAgent.ID : 0;
            }
            set
            {
                // Clearing the object makes the next read fetch it again by the new ID.
                base.RecipientAgentID = value;
                RecipientAgent = null;
            }
        }
        /// <summary>
        /// Отделение получателя платежа.
        /// </summary>
        public RPointOfService RecipientAgent
        {
            get
            {
                CheckLoad();
                // Only a positive ID is fetched; 0 means there is no agent. The recipient point
                // follows the same rule.
                if (objRecipientAgent == null && base.RecipientAgentID > 0)
                    objRecipientAgent = RBusinessObjectFactory.Current.GetObject(base.RecipientAgentID, typeof(RPointOfService)) as RPointOfService;
                return objRecipientAgent;
            }
            set
            {
                objRecipientAgent = value;
                NotifyPropertyChanged("RecipientAgent");
            }
        }
        internal override Decimal RecipientPointID
        {
            get
            {
                return RecipientPoint != null ? RecipientPoint.ID : 0;
            }
            set
            {
                base.RecipientPointID = value;
                RecipientPoint = null;
            }
        }

        /// <summary>
        /// Операционное место обслуживания
        /// </summary>
        public RPointOfService RecipientPoint
        {
            get
            {
                CheckLoad();
                if (objRecipientPoint == null && base.RecipientPointID > 0)
                    objRecipientPoint = RBusinessObjectFactory.Current.GetObject(base.RecipientPointID, typeof(RPointOfService)) as RPointOfService;
                return objRecipientPoint;
            }
            set
            {
                objRecipientPoint = value;
                NotifyPropertyChanged("RecipientPoint");
            }
        }

        internal override Decimal? HistoricalPayerID
        {
            get
            {
                // Returns null, rather than 0, when no payer is set.
                return Payer != null ? Payer.ID : (Decimal?)null;
            }
            set
            {
                base.HistoricalPayerID = value;
                Payer = null;
            }
        }
        /// <summary>
        /// Клиент-плательщик.
        /// </summary>
        public RHistoricalClient Payer
        {
            get
            {
                CheckLoad();
                if (objPayer == null && base.HistoricalPayerID != null)
                    objPayer = new RHistoricalClient(base.HistoricalPayerID.Value, (long)QUARATOR.Core.RObjectStandardTypes.ClientByOperation);
                return objPayer;
            }
            set
            {
                objPayer = value;
                NotifyPropertyChanged("Payer");
            }
        }

        #endregion
    }
}
