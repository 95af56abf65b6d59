/*
 * Wraps one tariff link of a product account for display and checking before save. The constructor
 * stores the link, the edit-or-new and legal-person flags, the product and the owning account view
 * model. Replacing the link refreshes the bound tariff type name. The pre-save check adds the
 * link's own errors to those of the base class.
 */
using QUARATOR.BankProduct.Product;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.BankProduct.DALDAVEL.ViewModels
{
    /// <summary>
    /// Визуальное представление тарифа счета продукта: one tariff link of the product account,
    /// checked when it is used (not deleted). Its check is the check of the link itself.
    /// </summary>
    public class RProductAccountTariffVM : RBaseObject
    {
        private RProductAccountTariffLink objAccountTariff;

        internal RProductAccountTariffVM(RProductAccountTariffLink p_objAccountTariff, bool p_bIsEditOrNewObject,
            bool p_bIsLegalPersonBankProduct, RProductBase p_objProduct, RProductAccountVM p_objOwner)
        {
            objAccountTariff = p_objAccountTariff;
            IsEditOrNewObject = p_bIsEditOrNewObject;
            IsLegalPersonBankProduct = p_bIsLegalPersonBankProduct;
            Product = p_objProduct;
            Owner = p_objOwner;
        }

        /// <summary>
        /// Тариф счета продукта
        /// </summary>
        public RProductAccountTariffLink AccountTariff
        {
            get { return objAccountTariff; }
            set
            {
                objAccountTariff = value;
                NotifyPropertyChanged(() => AccountTariff);
                // TariffTypeName is computed from the link and has no setter, so without this
                // notice a bound name would keep showing the old tariff's type.
                NotifyPropertyChanged(() => TariffTypeName);
            }
        }

        /// <summary>
        /// Наименование вида тарифа
        /// </summary>
        public string TariffTypeName
        {
            // A link with no tariff type shows an empty name rather than failing.
            get { return AccountTariff.TariffType == null ? string.Empty : AccountTariff.TariffType.Name; }
        }

        public bool IsEditOrNewObject { get; private set; }

        public bool IsLegalPersonBankProduct { get; private set; }

        public RProductBase Product { get; private set; }

        public RProductAccountVM Owner { get; private set; }

        protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
        {
            IErrorCollection errors = base.VirtValidateBeforeSaving(provider);
            IErrorCollection tariffErrors = AccountTariff.Validate(provider);
            // A null result from the link's check adds nothing, so the base errors are returned
            // unchanged.
            if (tariffErrors != null)
                errors.AddRange(tariffErrors);
            return errors;
        }
    }
}
