/*
 * Represents a dependent agreement that serves as collateral for a base agreement. Most of its
 * data (base agreement, product code, category) lives in an RLinkAgreeToDependentAgree held in
 * pLink, and the public properties read and write through that link while raising change
 * notifications. The product object is cached and rebuilt when the code changes. When virtual
 * tables are saved it runs the clear service and then the save service, passing either values for
 * a new agreement or the values stored in the link for an existing one.
 */
using System.Linq.Expressions;
using QUARATOR.BankProduct.Product;
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Business.Agree
{
    /// <summary>
    /// Подчиненный договор, являющийся обеспечением по некоторой ссуде (например, некоторое здание под ипотеку).
    /// </summary>
    public class RDependAgree : RBaseAgree, IDependentAgree
    {
        /// <summary>
        /// Конструктор для создания нового подчиненного договора
        /// </summary>
        /// <param name="baseAgree"></param>
        /// <param name="product"></param>
        public RDependAgree(RBaseAgree baseAgree, RProductBase product)
        {
            if (baseAgree == null)
            {
                throw new RGeneralException("Для подчиненного договора не задан базовый договор");
            }
            if (product == null)
            {
                throw new RGeneralException("Для подчиненного договора не задан продукт");
            }


            New = true;
            // pLink has to exist before the two assignments below, because their setters write
            // into it.
            pLink = new RLinkAgreeToDependentAgree(baseAgree.ID, this);
            ProductCode = product.ID;
            // A product with no typical category gives category 0.
            BankingAccomodationType = product.TypicalAgreeCategoryID ?? 0;
        }

        /// <summary>
        /// Конструтор для нового обеспечения, если неизвестен его конечный продукт
        /// </summary>
        /// <param name="baseAgree"></param>
        public RDependAgree(RBaseAgree baseAgree)
        {
            if (baseAgree == null)
            {
                throw new RGeneralException("Для подчиненного договора не задан базовый договор");
            }
            New = true;
            // Product code and category stay unset in the link, so ProductCode returns AGTP until
            // a code is assigned.
            pLink = new RLinkAgreeToDependentAgree(baseAgree.ID, this);
        }

        public RDependAgree(decimal id, bool isNew = false)
        {
            this.New = isNew;
            this.SetID(id);
            // An existing agreement is identified by its id alone; the base agreement is reached
            // later through the link's BaseAgree.
            pLink = new RLinkAgreeToDependentAgree(id, false);
        }

        #region Свойства подчиненного обеспечения
        public RBaseAgree BaseAgree
        {
            get
            {
                if (pLink != null)
                    return pLink.BaseAgree;
                return null;
            }
        }

        protected RLinkAgreeToDependentAgree pLink { get; private set; }

        RProductBase u_bankProduct;
        public decimal BankingAccomodationType
        {
            get { return pLink.BankingAccomodationType; }
            set
            {
                pLink.BankingAccomodationType = value;
                NotifyPropertyChanged(() => BankingAccomodationType);
                NotifyPropertyChanged("Changed");
            }
        }

        public decimal ProductCode
        {
            get
            {
                // A code of 0 in the link means none has been set, so AGTP is returned instead.
                if (pLink.ProductCode != 0)
                    return pLink.ProductCode;
                return AGTP;
            }
            set
            {
                pLink.ProductCode = value;
                NotifyPropertyChanged(() => ProductCode);
                // BankProduct is derived from the code, so its change is announced as well.
                RaisePropertyChanged(() => BankProduct);
                NotifyPropertyChanged("Changed");
            }

        }

        public override RProductBase BankProduct
        {
            get
            {
                // The cached product is built on first use, dropped when the code becomes 0, and
                // rebuilt when its ID differs from the code. For example, a cached product 5 with
                // code 7 gives a new RProductBase(7), while a zero or negative code with nothing
                // cached returns null. The code is cast to int.
                if (u_bankProduct == null)
                {
                    if (ProductCode > 0)
                        u_bankProduct = new RProductBase((int)ProductCode);
                }
                else
                {
                    if (ProductCode == 0)
                        u_bankProduct = null;
                    else if (u_bankProduct.ID != ProductCode)
                        u_bankProduct = new RProductBase((int)ProductCode);

                }
                return u_bankProduct;
            }
        }

        #endregion

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            base.VirtSave(pConnection);
        }



        /// <summary>
        /// Сохранение Virtual таблиц.
        /// </summary>
        /// <param name="scriptState">Скриптуемая операция</param>
        public override void SaveVirtualTables(IScriptState scriptState)
        {
            base.SaveVirtualTables(scriptState);
            // The clear service runs on every call, before either save service.
            var clearTables = new QUARATOR.Agree.Services.N58ClearVirtualService();
            clearTables.Execute();
            // A new agreement passes its base ID, its own ID, the current operation date and
            // SumMIND. An existing one passes the base ID, ID, effective date and tranche sum
            // stored in the link. Product code, operation document and category come from the link
            // in both cases.
            if (New)
            {
                var vals = new QUARATOR.Agree.Services.N58SaveVirtualService(BaseAgree.ID, null, ID, REnvironment.Current.OperDate, SumMIND, pLink.ProductCode, pLink.OperationDocumentID, pLink.BankingAccomodationType);
                vals.Execute();
            }
            else
            {
                var vals = new QUARATOR.Agree.Services.N58SaveVirtualService(pLink.BaseAgreeID, null, pLink.ID, pLink.DateEffective, pLink.TranshSumm, pLink.ProductCode, pLink.OperationDocumentID, pLink.BankingAccomodationType);
                vals.Execute();
            }
        }
    } //end class DependentAgree
}
