/*
 * Declares read collections and their row types for sub-products and derived products.
 * RSubProductCollection reads PRODUCT.GET_SUBPRODUCTS filtered by four parameters.
 * RIdProductForBaseProductCollection and RDerivativeGUIDCollection both read
 * PRODUCT.GETIDCOLLFORBASEPRODUCT with the same two parameters, p_nPAGT and p_nBACP, and differ
 * only in the row type they fill. IDForBaseProduct takes columns t31agrc and t31mbst, while
 * GUIDForBaseProduct takes t31guid. Filter values are plain fields, so they must be set by
 * constructor or property before the collection is read.
 */
using QUARATOR.Common;
using QUARATOR.Collection;
using System.Runtime.Serialization;

namespace QUARATOR.BankProduct.Product
{
    [RReadCollection("PRODUCT.GET_SUBPRODUCTS", ThisOnly = true)]
    [CollectionDataContractAttribute(Namespace = "BankProduct")]
    public class RSubProductCollection : RBaseObjectCollection<RSubProduct>
    {
        private decimal _CategoryProduct;
        private decimal _TypeProduct;
        private decimal _Currency;
        private decimal _AGRC;

        /// <summary>
        /// Argument order follows the parameters: bacp goes to p_nBACP, mbst to p_nMBST, acur to
        /// p_nACUR and agrc to p_nAGRC.
        /// </summary>
        public RSubProductCollection(decimal bacp, decimal mbst, decimal acur, decimal agrc)
            : base()
        {
            _CategoryProduct = bacp;
            _TypeProduct = mbst;
            _Currency = acur;
            _AGRC = agrc;
        }

        /// <summary>
        /// Leaves all four filters at zero until the properties are set.
        /// </summary>
        public RSubProductCollection()
            :base()
        {}

        [RServiceProperty("p_nBACP")]
        public decimal CategoryProduct
        {
            get { return _CategoryProduct; }
            set { _CategoryProduct = value; }
        }

        [RServiceProperty("p_nMBST")]
        public decimal TypeProduct
        {
            get { return _TypeProduct; }
            set { _TypeProduct = value; }
        }

        [RServiceProperty("p_nACUR")]
        public decimal Currency
        {
            get { return _Currency; }
            set { _Currency = value; }
        }

        [RServiceProperty("p_nAGRC")]
        public decimal AGRC
        {
            get { return _AGRC; }
            set { _AGRC = value; }
        }
    }

    /// <summary>
    /// Row holding the t31agrc and t31mbst columns of one result; both mappings give an empty
    /// parameter name.
    /// </summary>
    public class IDForBaseProduct : RBusinessObject
    {
        private decimal _ID;
        private decimal _mbst;
        public IDForBaseProduct()
            : base()
        { }

        [RSavedProperty("t31agrc", "")]
        public decimal ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        [RSavedProperty("t31mbst", "")]
        public decimal MBST
        {
            get { return _mbst; }
            set { _mbst = value; }
        }
    }

    [RReadCollection("PRODUCT.GETIDCOLLFORBASEPRODUCT", ThisOnly = true)]
    public class RIdProductForBaseProductCollection : RBaseObjectCollection<IDForBaseProduct>
    {
        private decimal _ID;
        private decimal _CategoryProduct;

        /// <summary>
        /// id is sent as p_nPAGT and bacp as p_nBACP.
        /// </summary>
        public RIdProductForBaseProductCollection(decimal id, decimal bacp)
            : base()
        {
            _ID = id;
            _CategoryProduct = bacp;
        }

        public RIdProductForBaseProductCollection()
            : base()
        { }

        [RServiceProperty("p_nPAGT")]
        public decimal ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        [RServiceProperty("p_nBACP")]
        public decimal CategoryProduct
        {
            get { return _CategoryProduct; }
            set { _CategoryProduct = value; }
        }
    }
    
    /// <summary>
    /// Row holding only t31guid; its data-contract attributes let it be serialized within the
    /// collection below.
    /// </summary>
    [DataContract(Namespace = "BankProduct")]
    public class GUIDForBaseProduct : RBusinessObject
    {
        private string _GUID;
        public GUIDForBaseProduct() { }

        [DataMember(Order = 0)]
        [RSavedProperty("t31guid", "")]
        public string GUID
        {
            get { return this._GUID; }
            set { this._GUID = value; }
        }
    }

    /// <summary>
    /// Same procedure and parameters as RIdProductForBaseProductCollection, but each row keeps only
    /// the GUID column and the collection is a data contract.
    /// </summary>
    [RReadCollection("PRODUCT.GETIDCOLLFORBASEPRODUCT", ThisOnly = true)]
    [CollectionDataContractAttribute(Namespace = "BankProduct")]
    public class RDerivativeGUIDCollection : RBaseObjectCollection<GUIDForBaseProduct>
    {
        private decimal _ID;
        private decimal _CategoryProduct;

        public RDerivativeGUIDCollection(decimal id, decimal bacp)
            : base()
        {
            _ID = id;
            _CategoryProduct = bacp;
        }

        public RDerivativeGUIDCollection()
            : base()
        { }

        [RServiceProperty("p_nPAGT")]
        public decimal ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        [RServiceProperty("p_nBACP")]
        public decimal CategoryProduct
        {
            get { return _CategoryProduct; }
            set { _CategoryProduct = value; }
        }
    }
}
