/*
 * Carries the filter values for reading the list PRODUCT.InterestSchema_GetAvailListCRS, run as a
 * procedure: ProductID, AccountTypeID, CurrencyID, CategoryID, TypeID and an optional
 * ListOfValuesID. All six are set once by the internal constructor and exposed through properties
 * with private setters, so they cannot change after construction. Each property is tagged with the
 * parameter name it is bound to.
 */
using QUARATOR.Collection;
using QUARATOR.Common;

namespace QUARATOR.BankProduct.Product.Service {
    [RReadCollectionAttribute("PRODUCT.InterestSchema_GetAvailListCRS", Method = RReadMethod.Procedure, AutoAddErrorParam = false)]
    class RInterestSchema_GetAvailListService : RCollectionServiceAdapter {

        #region Constructors
        internal RInterestSchema_GetAvailListService(
            decimal p_nProductID, 
            decimal p_nAccountTypeID,
            decimal p_nACRC,
            decimal p_nCategoryID,
            decimal p_nTypeID,
            decimal? p_nListOfValuesID)
            : base()
        {
            ProductID = p_nProductID;           
            AccountTypeID = p_nAccountTypeID;
            // The constructor's p_nACRC argument becomes CurrencyID, which is bound to p_nACRC.
            CurrencyID = p_nACRC;
            CategoryID = p_nCategoryID;
            TypeID = p_nTypeID;
            // May be null; it is the only nullable filter.
            ListOfValuesID = p_nListOfValuesID;
        }
        #endregion

        #region Properties

        private decimal? nListOfValuesID;

        [RServicePropertyAttribute("p_nCTID")]
        public decimal? ListOfValuesID
        {
            get { return nListOfValuesID; }
            private set { nListOfValuesID = value; }
        }

        private decimal nProductID;

        [RServicePropertyAttribute("p_nAGRC")]
        public decimal ProductID
        {
            get { return nProductID; }
            private set { nProductID = value; }
        }

        private decimal nAccountTypeID;

        [RServicePropertyAttribute("p_nACGN")]
        public decimal AccountTypeID
        {
            get { return nAccountTypeID; }
            private set { nAccountTypeID = value; }
        }

        private decimal nCurrencyID;

        [RServicePropertyAttribute("p_nACRC")]
        public decimal CurrencyID
        {
            get { return nCurrencyID; }
            private set { nCurrencyID = value; }
        }

        private decimal nCategoryID;

        /// <summary>
        /// The parameter suffixes differ from the property names here: CategoryID is bound to
        /// p_nBACP and TypeID to p_nType.
        /// </summary>
        [RServicePropertyAttribute("p_nBACP")]
        public decimal CategoryID
        {
            get { return nCategoryID; }
            private set { nCategoryID = value; }
        }

        private decimal nTypeID;

        [RServicePropertyAttribute("p_nType")]
        public decimal TypeID
        {
            get { return nTypeID; }
            private set { nTypeID = value; }
        }

        #endregion
    }
}
