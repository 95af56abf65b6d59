/*
 * Adds a lazily loaded routing collection to the legal agreement and saves that collection before
 * the agreement's own data whenever it has changed.
 */
using QUARATOR.Business.CommonObject;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Collection;
using QUARATOR.Legal;
using QUARATOR.PaymentMerchant;
using QUARATOR.Money;
using QUARATOR.BankProduct.Product;
using QUARATOR.Commercial;
using QUARATOR.BankTopology;

namespace QUARATOR.Business.Agree.LegalAgree
{
    /// <summary>
    /// Договор на прием платежей через ПС
    /// </summary>
    public class RChildPaymentSystemAgree : RLegalAgreeBase
    {
        #region Поля

        /// <summary>
        /// Stays null until it is read on an agreement with a positive ID, or until it is set.
        /// </summary>
        private RRoutingUtilityPayments routingUtilityPayments;

        #endregion Поля

        #region Конструкторы
        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public RChildPaymentSystemAgree(bool isNew = true) : base(isNew) { }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="ID">ID договора</param>
        public RChildPaymentSystemAgree(decimal ID) : base(ID) { }
        #endregion

        #region Методы
        /// <summary>
        /// Коллекция связей с договорами
        /// </summary>
        public RRoutingUtilityPayments RoutingUtilityPayments
        {
            // Creates and loads the collection only when ID is positive. For a new agreement the
            // getter returns null and tries again on every later read.
            get
            {
                if (routingUtilityPayments == null)
                {
                    if (ID>0)
                    {
                        routingUtilityPayments = new RRoutingUtilityPayments(this);
                        routingUtilityPayments.Load();
                    }
                }
                return routingUtilityPayments;
            }
            // A set value replaces any loaded one and is not reloaded. Setting null lets the next
            // read load it again if ID is positive.
            set
            {
                routingUtilityPayments = value;
                NotifyPropertyChanged(() => RoutingUtilityPayments);
            }
        }

        /// <summary>
        /// Reading the property here may itself trigger the load. The collection is saved only when
        /// Changed is true, and always before the base save.
        /// </summary>
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            if (RoutingUtilityPayments != null && RoutingUtilityPayments.Changed)
            { RoutingUtilityPayments.Save(pConnection); }
            base.VirtSave(pConnection);
        }

        #endregion
    }
}
