/*
 * Represents one banking operation allowed for a bank product. It stores a product ID, a
 * typical-operation ID, an archive ID, an optional tariff ID and a flag word, and it fetches the
 * product and the typical operation through RBusinessObjectFactory only when their IDs are
 * positive. Getters for stored values call CheckLoad before returning their backing field. The
 * four IsAllowFor properties each read and write one bit of the flag word, and clearing the last
 * set bit marks the object Deleted. While a product object is attached, the operation listens to
 * its PropertyChanged so that the stored product ID and the New state follow the product.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection;
using QUARATOR.Core;
using QUARATOR.Interfaces.TypeManager;

namespace QUARATOR.BankProduct.Product
{
    [RSavedProcedure("PRODUCT.AvailableOperation_Save", ThisOnly = true, AutoAddErrorParam = true)]
    [RDeleteProcedure("PRODUCT.AvailableOperation_Delete", ThisOnly = true, AutoAddErrorParam = true)]
    [RSavedClassProperty("", "p_bNew",
        "New", SavedOraType = DbParameterType.TypeNumber,
        SavedDirection = System.Data.ParameterDirection.Input)]
    [RContextParameter(RContextParameter.OPID, "p_nOPID", "p_nOPID")]
    [RContextParameter(RContextParameter.PHID, "p_nPHID", "p_nPHID")]
    [RContextParameter(RContextParameter.EMID, "p_nEMID", "p_nEMID")]
    [RContextParameter(RContextParameter.SEID, "p_nSEID", "p_nSEID")]

    public class RAllowedOperation : RBaseObject
    {
        public RAllowedOperation() { }

        public RAllowedOperation(bool p_bNew) : base(p_bNew) { }

        //Идентификатор банковского продукта
        decimal nProductID;
        [RSavedProperty("T35AGRC", "p_nAGRC", DeleteName = "p_nAGRC")]
        private decimal ProductID
        {
            // CheckLoad runs before the field is read; every getter backed by a saved property in
            // this class follows the same pattern.
            get { CheckLoad(); return nProductID; }
            set
            {
                nProductID = value;
                // Dropping the cached object makes the next Product read fetch the product for the
                // new ID.
                objProduct = null;
                NotifyPropertyChanged(() => Product);
            }
        }

        //Объект банковского продукта
        RProductBase objProduct;
        public RProductBase Product
        {
            get
            {
                // The product is fetched only for a positive ID, and with 0 the getter returns
                // null. The handler is attached once per fetched object, because later reads find
                // objProduct already set.
                if (objProduct == null && ProductID > 0)
                {
                    objProduct = RBusinessObjectFactory.Current.GetObject<RProductBase>(ProductID);                    objProduct.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Product_PropertyChanged);
                }

                return objProduct;
            }
            set
            {
                // Null is rejected with ArgumentNullException. The handler is detached from the
                // previous product first, so that product's events no longer reach this object.
                if (value != null)
                {
                    if (objProduct != null)
                        objProduct.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(Product_PropertyChanged);

                    objProduct = value;
                    if (objProduct != null)
                    {
                        // Writing the field instead of the ProductID setter keeps objProduct from
                        // being reset to null.
                        nProductID = objProduct.ID;
                        objProduct.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Product_PropertyChanged);
                    }
                    else
                    {
                        nProductID = 0;
                    }
                }
                else
                    throw new ArgumentNullException("Не допустимое значение для свойства Product объекта класса 'Банковския операция, разрешенная для продукта'");

                NotifyPropertyChanged(() => Product);

            }
        }

        /// <summary>
        /// An ID change on the attached product is copied into nProductID. When the product turns
        /// New, this operation becomes New too, and that is the value saved as p_bNew. A product
        /// leaving New does not reset the flag here.
        /// </summary>
        private void Product_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ID")
                this.nProductID = this.Product.ID;
            if (e.PropertyName == "New" && this.Product.New)
                this.New = true;
        }

        // Архив
        decimal nARH;
        [RSavedProperty("t35_arh", "p_n_ARH")]
        private decimal ArchiveID
        {
            get { CheckLoad(); return nARH; }
            set { nARH = value; }
        }
		
        private decimal nOPTP;
        [RSavedProperty("t35optp", "p_nOPTP", DeleteName = "p_nOPTP")]
        public decimal TypicalOperationID
        {
            get 
            {
                CheckLoad(); return nOPTP;
            }
            private set 
            {
                nOPTP = value;
            }
        }
        private ITypicalOperation objTypicalOperation;
        public ITypicalOperation TypicalOperation
        {
            get
            {
                // Lazy fetch as for Product: only a positive TypicalOperationID triggers a factory
                // call; otherwise null is returned.
                if (objTypicalOperation == null && TypicalOperationID > 0)
                {
                    objTypicalOperation = RBusinessObjectFactory.Current.GetObject<ITypicalOperation>(TypicalOperationID);
                }
                return objTypicalOperation;
            }
            set 
            {                
                if (value == null)
                    throw new ArgumentNullException("Не допустимое значение для свойства TipicalOperation объекта класса 'Банковския операция, разрешенная для продукта'");
                
                // The value is stored only when it differs by Equals from the cached object, so
                // assigning the same operation again raises no notification. nOPTP is then taken
                // from the new object's ID.
                if (objTypicalOperation == null||!objTypicalOperation.Equals(value))
                {
                    objTypicalOperation = value;
                    nOPTP = objTypicalOperation.ID;
                    NotifyPropertyChanged(() => TypicalOperation);
                }
            }
        }

        // Флаги
        decimal nFlags;

        /// <summary>
        /// Флаги разрешенных операций с продуктом
        /// </summary>
        [RSavedProperty("T35CMIF", "p_nCMIF")]
        private decimal Flags
        {
            get { CheckLoad(); return nFlags; }
            // Replacing the whole flag word raises notifications for all four IsAllowFor
            // properties, because any of their bits may have changed.
            set { nFlags = value;
                NotifyPropertyChanged(() => IsAllowForNewAgree);
                NotifyPropertyChanged(() => IsAllowForActiveAgree);
                NotifyPropertyChanged(() => IsAllowForReNewingAgree);
                NotifyPropertyChanged(() => IsAllowForClosedAgree);
            }
        }

        /// <summary>
        /// Converts the decimal flag word through int. A stored value outside the int range throws
        /// OverflowException, and any fraction is dropped. The setter writes nFlags directly, so
        /// the Flags setter's four notifications are not raised from here; each IsAllowFor setter
        /// raises its own.
        /// </summary>
        RAllowedOperationsFlag FlagsEnumeration
        {
            get { return (RAllowedOperationsFlag)((int)Flags); }
            set { nFlags = (decimal)((int)value); }
        }

        //Разрешена операция для открытия нового договора продукта? 
        public bool IsAllowForNewAgree
        {
            get { return BitUtility.BitGet(FlagsEnumeration, RAllowedOperationsFlag.IsNewAgree); }
            set
            {
                // Only this bit changes. If no bit remains set afterwards, the operation is marked
                // Deleted, and turning a bit on again does not clear Deleted here. Example: with
                // only the new-agreement bit set, assigning false leaves IsAllowed false and sets
                // Deleted.
                FlagsEnumeration = BitUtility.SetFlag(FlagsEnumeration, RAllowedOperationsFlag.IsNewAgree, value);
                if (!IsAllowed)
                    Deleted = true;
                NotifyPropertyChanged(() => IsAllowForNewAgree);
            }
        }          

        //Разрешена операция для действующего договора продукта? 
        public bool IsAllowForActiveAgree
        {
            get { return BitUtility.BitGet(FlagsEnumeration, RAllowedOperationsFlag.IsWorkAgree); }
            set
            {
                FlagsEnumeration = BitUtility.SetFlag(FlagsEnumeration, RAllowedOperationsFlag.IsWorkAgree, value);
                // Same rule as for the new-agreement flag: clearing the last set bit marks the
                // object for deletion.
                if (!IsAllowed)
                    Deleted = true;
                NotifyPropertyChanged(() => IsAllowForActiveAgree);
            }
        }


        //Разрешена операция для пролонгируемого договора продукта? 
        public bool IsAllowForReNewingAgree
        {
            get { return BitUtility.BitGet(FlagsEnumeration, RAllowedOperationsFlag.IsReNewAgree); }
            set
            {
                FlagsEnumeration = BitUtility.SetFlag(FlagsEnumeration, RAllowedOperationsFlag.IsReNewAgree, value);
                if (!IsAllowed)
                    Deleted = true;
                NotifyPropertyChanged(() => IsAllowForReNewingAgree);
            }
        }
       

        /// <summary>
        /// Разрешена операция для закрытого договора продукта?
        /// </summary>
        public bool IsAllowForClosedAgree
        {
            get { return BitUtility.BitGet(FlagsEnumeration, RAllowedOperationsFlag.IsClosedAgree);
            }
            set
            {
                FlagsEnumeration = BitUtility.SetFlag(FlagsEnumeration, RAllowedOperationsFlag.IsClosedAgree, value);
                if (!IsAllowed)
                    Deleted = true;
                NotifyPropertyChanged(() => IsAllowForClosedAgree);
            }
        }

        /// <summary>
        /// Операция разрешена только для новых,
        /// только для активных,
        /// только для пролонгированных,
        /// для новых и активных и т.д.
        /// </summary>
        public bool IsAllowed
        {
            get
            {
                
                // True when at least one of the four bits is set. Each bit is read through
                // FlagsEnumeration and Flags, so CheckLoad runs first.
                if(IsAllowForNewAgree 
                    || IsAllowForActiveAgree
                    || IsAllowForReNewingAgree
                    || IsAllowForClosedAgree)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Nullable, so an operation without a tariff keeps null rather than 0.
        /// </summary>
        decimal? nTariffID;
        [RSavedProperty("t35tcod", "p_nTCOD")]
        private decimal? TariffID
        {
            get { CheckLoad(); return nTariffID; }
            set { nTariffID = value; }
        }

        /// <summary>
        /// Only the typical operation is reported. Reading TypicalOperation here may fetch it
        /// through the factory, and with an ID of 0 the list comes back empty.
        /// </summary>
        public override IList<IBDObjectReference> GetReferencesOnUsedObjects()
        {
            List<IBDObjectReference> lstReferences = new List<IBDObjectReference>();

            if (this.TypicalOperation != null)
                lstReferences.Add(TypicalOperation);

            return lstReferences;
        }
    }
}
