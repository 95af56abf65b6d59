/*
 * Holds the repayment-order settings of one credit product and reads them through a list procedure
 * that receives the product's ID as p_nAGRC. After loading, each setting is attached to the
 * collection's product instance, and CreateNewAsCopy reuses that load to clone the whole set onto
 * another product. Before saving, it rejects settings that match on product, debt account type,
 * quality category, currency, calculation method and tariff but name different repayment types,
 * and different repayment types sharing one order number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Money;
using QUARATOR.Logging;
using QUARATOR.Collection;
using QUARATOR.BusinessFactory;

namespace QUARATOR.BankProduct.Product
{
    [RReadCollection("PRODUCT.RepaymentOrder_GetListCRS", AutoAddErrorParam = false, Method = RReadMethod.ByOrder)]
    public class RSettignUpRepaymentOnCreditCollection : RBaseObjectCollection<RSettignUpRepaymentOnCredit>
    {
        private RCreditProductPart objProduct;

        public RSettignUpRepaymentOnCreditCollection(RCreditProductPart p_objProduct)
        {
            this.Product = p_objProduct;
        }

        /// <summary>
        /// Without a product the read parameter p_nAGRC is null.
        /// </summary>
        public RSettignUpRepaymentOnCreditCollection()
            : this(null)
        {
        }

        [RServiceProperty("p_nAGRC")]
        private decimal? ProductID
        {
            get
            {
                if (this.Product == null)
                    return null;
                return this.Product.ID;
            }
        }

        private RCreditProductPart Product
        {
            get
            {
                return this.objProduct;
            }
            set
            {
                this.objProduct = value;
            }
        }

        /// <summary>
        /// Loads the settings of the product currently held, then turns each one into a new copy
        /// attached to p_objProduct. The order matters: if the product were reassigned before Load,
        /// the settings of p_objProduct, not those of the source, would be read.
        /// </summary>
        public void CreateNewAsCopy(RCreditProductPart p_objProduct)
        {
            this.Load();

            this.Product = p_objProduct;

            foreach(RSettignUpRepaymentOnCredit obj in this)
            {
                // Each item becomes a new copy first and is then moved to the target product,
                // whose setter copies that product's ID and subscribes to its events.
                obj.CreateNewAsCopy();
                obj.Product = p_objProduct;
            }
        }

        protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider pConnection)
        {
            IErrorCollection result = base.VirtValidateBeforeSaving(pConnection);

            List<decimal> items;
            foreach (RSettignUpRepaymentOnCredit objItem in this)
            {
                // An item always matches itself, so a count above 1 means at least two different
                // repayment types share all six values; entries with the same repayment type
                // collapse under Distinct and pass. Nulls compare equal, so two entries without a
                // debt account type match. Example: two entries equal on all six values with
                // repayment types 3 and 5 produce a message listing 3, 5.
                items = this.Where(entry => (entry.ProductID == objItem.ProductID) && (entry.DebtAccountTypeID == objItem.DebtAccountTypeID) && (entry.LoanQualityCategoryID == objItem.LoanQualityCategoryID) && (entry.CurrencyID == objItem.CurrencyID) && (entry.OutstandingSumCalcTypeID == objItem.OutstandingSumCalcTypeID) && (entry.TariffTypeID == objItem.TariffTypeID)).Select(entry => entry.RepaymentTypeID).Distinct().ToList();
                if (items.Count() > 1)
                {
                    string ids = null;
                    foreach (decimal id in items)
                    {
                        if (String.IsNullOrEmpty(ids))
                            ids = id.ToString();
                        else
                            ids += ", " + id.ToString();
                    }

                    result.Add(new RGeneralException("TEXT", String.Concat("Для типов задолженности (", ids, ") задублированы настройки: групповое имя счёта, способа определения суммы и категории качества ссуды")));
                    // Only the first conflict is reported; the loop stops at the first error of
                    // either kind.
                    break;
                }

                // The order number must be unique per repayment type across the whole collection,
                // whatever the other values; items without an order number all share null and are
                // grouped together.
                items = this.Where(entry => (entry.OrderNumber == objItem.OrderNumber)).Select(entry => entry.RepaymentTypeID).Distinct().ToList();
                if (items.Count() > 1)
                {
                    string ids = null;
                    foreach (decimal id in items)
                    {
                        if (String.IsNullOrEmpty(ids))
                            ids = id.ToString();
                        else
                            ids += ", " + id.ToString();
                    }

                    result.Add(new RGeneralException("TEXT", String.Concat("Для типов задолженности (", ids, ") задублированы настройки: порядок погашения")));
                    break;
                }
            }

            return result;
        }

        public override void Load(IRSaveProvider provider)
        {
            base.Load(provider);

            // Every loaded item gets the collection's own product instance, so all of them follow
            // its ID, New and Deleted changes; if no product is held and any item was loaded, the
            // item setter throws on the null.
            foreach (RSettignUpRepaymentOnCredit obj in this)
                obj.Product = this.Product;
        }

        public void FullLoad()
        {
            // Loads only when not yet loaded, then asks each item for its own full load.
            if (!this.IsLoad)
                this.Load();

            foreach (RSettignUpRepaymentOnCredit obj in this)
                obj.FullLoad();
        }
    }
}
