/*
 * Keeps the collateral settings of a product as a dependent record, loaded, saved and deleted
 * through the PRODUCT.Ensuring procedures, with its ID bound to p_nAGRC and its New flag bound to
 * p_bNew. Assigning the owner product copies the owner's New, Deleted and ID and subscribes to the
 * owner's PropertyChanged, so later changes to those values, to the options string and to
 * IsEnsuring flow into this part. Quality is stored as an ID and resolved to a collection item
 * only when first needed. The minimum amount is stored in minimal currency units and converted
 * through the owner's currency on every read and write.
 */
using System;
using System.Linq.Expressions;
using System.ComponentModel;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Common;
using QUARATOR.Collection;
namespace QUARATOR.BankProduct.Product
{
    [RContextParameter(RContextParameter.PHID, "p_nPHID", "p_nPHID")]
    [RContextParameter(RContextParameter.EMID, "p_nEMID", "p_nEMID")]
    [RLoadProcedure("PRODUCT.Ensuring_GetCRS", AutoAddErrorParam = false, ThisOnly = true)]
    [RSavedProcedure("PRODUCT.Ensuring_Save", AutoAddErrorParam = true, ThisOnly = true)]
    [RDeleteProcedure("PRODUCT.Ensuring_Delete", AutoAddErrorParam = true, ThisOnly = true)]
    [RSavedClassProperty("p_nAGRC", "p_nAGRC", "ID", LoadOraType = DbParameterType.Decimal, LoadDirection = System.Data.ParameterDirection.Input, SavedOraType = DbParameterType.Decimal, SavedDirection = System.Data.ParameterDirection.Input)]
    [RSavedClassProperty("", "p_bNew", "New", SavedOraType = DbParameterType.Decimal, SavedDirection = System.Data.ParameterDirection.Input)]
    [RContextParameter(RContextParameter.OPID, "p_nOPID", "p_nOPID")]
    [RContextParameter(RContextParameter.SEID, "p_nSEID", "p_nSEID")]
    public class REnsuringProductPart : RObject
    {
        #region Поля

        private RProductBase objOwnerProduct;
        private string sXmlOptionString = null;
        private decimal? nEnsuringQualityID;
        private IStandardCollectionItem objEnsuringQuality;
        /// <summary>
        /// Holds the amount in minimal currency units, which is the form saved to T32MIND;
        /// MinEnsuringAmount converts it to and from currency.
        /// </summary>
        private decimal nMinEnsuringAmountInMinimalUnits = 0;
        private decimal nARH = 0;

        #endregion

        #region Конструкторы

        public REnsuringProductPart()
            : base()
        {
            
        }
        public REnsuringProductPart(RProductBase p_objProduct)
            :
            base()
        {
            OwnerProduct = p_objProduct;
        }

        #endregion

        #region Свойства

        public RProductBase OwnerProduct
        {
            get
            {
                return objOwnerProduct;
            }
            set
            {
                if (value != null)
                {
                    // Detach from the previous owner first, otherwise that product's changes would
                    // keep overwriting this part after a switch.
                    if (this.objOwnerProduct != null)
                        this.objOwnerProduct.PropertyChanged -= Product_PropertyChanged;
                    this.objOwnerProduct = value;

                    if (objOwnerProduct != null)
                    {
                        // Copying ID makes the part save under the same p_nAGRC key as its
                        // product.
                        this.New = objOwnerProduct.New;
                        this.Deleted = objOwnerProduct.Deleted;
                        this.ID = objOwnerProduct.ID;
                        objOwnerProduct.PropertyChanged += Product_PropertyChanged;
                    }
                    else
                    {
                        this.ID = 0;
                    }
                }
                else
                    throw new ArgumentNullException("Не допустимое значение для свойства Product объекта класса Кредитный банковский продукт");
                NotifyPropertyChanged(() => this.OwnerProduct);
            }
        }

        private void Product_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "New":
                    // Only a change to true is followed; the owner turning New off leaves this
                    // part's flag unchanged.
                    if (this.OwnerProduct.New)
                        this.New = true;
                    break;
                case "ID":
                    this.ID = OwnerProduct.ID;
                    break;
                case "XMLOPtionString":
                    this.XMLOPtionString = OwnerProduct.XMLOPtionString;
                    break;
                case "IsEnsuring":
                    // Turning IsEnsuring off on the owner marks this part Deleted, and turning it
                    // back on restores it.
                    if (OwnerProduct.IsEnsuring)
                        Deleted = false;
                    else Deleted = true;
                    break;
            }
        }

        [RSavedProperty("P_sOPTIONS", "", "", LoadOraType = DbParameterType.Varchar2, LoadDirection = System.Data.ParameterDirection.Input)]
        private string XMLOPtionString
        {
            get
            {
                // Falls back to the owner's string and caches it; for example, if this part holds
                // null and the owner holds a value, the owner's value is stored and returned.
                if (string.IsNullOrEmpty(this.sXmlOptionString) && !string.IsNullOrEmpty(OwnerProduct.XMLOPtionString))
                    this.sXmlOptionString = OwnerProduct.XMLOPtionString;
                return sXmlOptionString;
            }
            set 
            {
                this.sXmlOptionString = value;
                NotifyPropertyChanged(() => this.XMLOPtionString);
            }
        }


        [RSavedProperty("T32MINB", "p_nMINB")]
        private decimal? EnsuringQualityID
        {
            get 
            { CheckLoad();
                return nEnsuringQualityID; }
            set 
            { nEnsuringQualityID = value;
            // Notifies EnsuringQuality because that is the public property built from this ID.
            NotifyPropertyChanged(() => this.EnsuringQuality);
            }
        }

        [RValidateProperty]
        public IStandardCollectionItem EnsuringQuality
        {
            get
            {
                // Looks the item up once by ID in the BHVPLED user collection, with the ID cast to
                // int, and caches it for later reads.
                if (objEnsuringQuality == null && EnsuringQualityID.HasValue)
                    objEnsuringQuality = QUARATOR.Collection.RUserCollectionPull.GetUserCollection(RUserCollectionTypes.BHVPLED).FindByID((int)EnsuringQualityID.Value);
                return objEnsuringQuality;
            }
            set
            {
                objEnsuringQuality = value;
                // Keeps the saved ID in step with the item; assigning null clears the ID.
                if (objEnsuringQuality != null)
                    nEnsuringQualityID = objEnsuringQuality.ID;
                else nEnsuringQualityID = null;
                this.NotifyPropertyChanged(() => EnsuringQuality);
            }
        }

        [RSavedProperty("T32MIND", "p_nMIND")]
        private decimal MinEnsuringAmountInMinimalUnits
        {
            get 
            { 
                CheckLoad();
                return nMinEnsuringAmountInMinimalUnits; }
            set
            { nMinEnsuringAmountInMinimalUnits = value;
            NotifyPropertyChanged(() => this.MinEnsuringAmount);
            }
        }

        [RValidateProperty]
        public decimal MinEnsuringAmount
        {
            // For example, with CRCF 0.01 and CRRM 2, 12345 stored units read as 123.45.
            // OwnerProduct and its Currency must be set before this is read.
            get { return Math.Round(MinEnsuringAmountInMinimalUnits * this.OwnerProduct.Currency.CRCF, this.OwnerProduct.Currency.CRRM); }
            set
            {
                // Divides by CRCF and rounds to whole units; with CRCF 0.01, 123.456 becomes
                // 12345.6 and is stored as 12346. The field is written directly, without
                // CheckLoad.
                nMinEnsuringAmountInMinimalUnits = Math.Round(value / this.OwnerProduct.Currency.CRCF, 0);
                NotifyPropertyChanged(() => this.MinEnsuringAmount);
            }
        }

        [RSavedProperty("t32_arh", "p_nARH")]
        private decimal ArchiveID
        {
            get { CheckLoad();  return nARH; }
            set { nARH = value; }
        }

        #endregion

        #region Переопределенные методы

        protected override void VirtFullLoad()
        {
            base.VirtFullLoad();
        }


        /// <summary>
        /// Adds messages to the base errors for the two validated properties, matching their names
        /// case-insensitively.
        /// </summary>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            IErrorCollection Errors = base.VirtCheckValue(propName, propValue);

            if (string.Compare(propName, "EnsuringQuality", true) == 0)
            {
                IStandardCollectionItem ensQuality = propValue as IStandardCollectionItem;
                if (ensQuality == null)
                    Errors.Add(new RError("TEXT", "Не выбрано качество обеспечения"));
            }
            else if (string.Compare(propName, "MinEnsuringAmount", true) == 0)
            {
                // A null value, or a value that is not a boxed decimal, has no value and is
                // reported. Only missing or negative amounts are rejected, so zero is accepted.
                decimal? nMinAmount = propValue as decimal?;
                if (!nMinAmount.HasValue || nMinAmount < 0)
                    Errors.Add(new RError("TEXT", "Минимальная сумма обеспечения должна быть задана и быть > 0"));
            }

            return Errors;
        }
        #endregion
    }
}
