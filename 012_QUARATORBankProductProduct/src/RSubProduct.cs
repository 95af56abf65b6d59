/*
 * Holds one sub-product row with its fields mapped to columns, saved through
 * PRODUCT.SAVE_SUBPRODUCTS and removed through PRODUCT.DELETE_SUBPRODUCTS. Its usage state lives
 * in one nullable value, UsedProperty. IsUsed and IsUsedDefault are two bool views of it: their
 * getters derive from it and their setters rebuild it. Changing either view sets IsChange, which
 * makes NeedToSave report true.
 */
using System;
using System.Runtime.Serialization;

using QUARATOR.Common;
using QUARATOR.Operation;

using System.Linq.Expressions;

#pragma warning disable 1591

namespace QUARATOR.BankProduct.Product
{
    [DataContract(Namespace = "BankProduct")]
    [RSavedProcedure("PRODUCT.SAVE_SUBPRODUCTS", AutoAddErrorParam = false, ThisOnly = true)]
    [RDeleteProcedure("PRODUCT.DELETE_SUBPRODUCTS", AutoAddErrorParam = false, ThisOnly = true)]
    public class RSubProduct : RBaseObject
    {
        public RSubProduct()
        { }

        private string _Name;
        private decimal _ID;
        private string _GroupName;
        private decimal _Currency;
        private string _ProductStatus;
        private Nullable<decimal> _UsedProperty;
        private decimal _BaseAGRC;
        private decimal _BACP;
        private bool _IsUsed;
        private bool _IsUsedDefault;
        /// <summary>
        /// Set by the IsUsed and IsUsedDefault setters and never cleared in this class.
        /// </summary>
        private bool IsChange = false;

        [RSavedProperty("T31BPRN", "")]
        public string Name
        {
            get { return _Name;}
            set {
                _Name = value;
            }
        }

        [DataMember(Order = 0)]
        [RSavedProperty("T31AGRC", "p_nAGRC")]
        public decimal ID
        {
            get { return _ID;}
            set{
                _ID = value;
            }
        }

        [RSavedProperty("GRPN", "")]
        public string GroupName
        {
            get { return _GroupName; }
            set { _GroupName = value; }
        }
        [RSavedProperty("T31ACUR", "")]
        public decimal Currency
        {
            get { return _Currency; }
            set { _Currency = value; }
        }
        [RSavedProperty("STAT", "")]
        public string ProductStatus
        {
            get { return _ProductStatus; }
            set { _ProductStatus = value; }
        }

        /// <summary>
        /// Sent as p_nAGRC2 on both save and delete.
        /// </summary>
        [RSavedProperty("AGRC", "p_nAGRC2", DeleteName = "p_nAGRC2", DeleteOraType = DbParameterType.Double)]
        [DataMember(Order = 1)]
        public decimal BaseAGRC
        {
            get { return _BaseAGRC; }
            set { _BaseAGRC = value; }
        }

        [DataMember(Order = 2)]
        [RSavedProperty("T31BACP", "p_nBACP")]
        public decimal BACP
        {
            get { return _BACP; }
            set { _BACP = value; }
        }

        [RSavedProperty("T58SAFL", "p_nSAFL")]
        [DataMember(Order = 3)]
        public Nullable<decimal> UsedProperty 
        {
            get { return _UsedProperty; }
            set 
            {
                _UsedProperty = value;
                this.NotifyPropertyChanged(() => UsedProperty);
            }
        }

        // 0 - не используется по умолчанию,
        // 1 - используется по умолчанию,
        // NULL - не используется
        public bool IsUsed 
        {
            get 
            {
                // Recomputed from UsedProperty on each read: null gives false, while 0 and 1 both
                // give true.
                if (UsedProperty == null)
                {
                    _IsUsed = false;
                }
                else if ((UsedProperty == 0) && (UsedProperty != null))
                {
                    _IsUsed = true;
                }
                else {//UsedProperty == 1{
                    _IsUsed = true;
                };
                return _IsUsed;
            }
            set 
            {
                // Clearing IsUsed also clears IsUsedDefault, and then the stored value is rebuilt:
                // used and default gives 1, used only gives 0, unused gives null. The field is
                // written directly, so no UsedProperty notification is raised.
                _IsUsed = value;
                if (value == false)
                    IsUsedDefault = false;
                _UsedProperty = _IsUsed ? _IsUsedDefault ? (decimal?)1 : (decimal?)0 : null;
                this.NotifyPropertyChanged(() => IsUsed);

                IsChange = true;
            }
        }
        public bool IsUsedDefault 
        {
            get 
            {
                // Only a non-null, non-zero UsedProperty reads as true; 0 and null both read
                // false.
                if (UsedProperty == null)
                {
                    _IsUsedDefault = false;
                } 
                else if ((UsedProperty == 0) && (UsedProperty != null))
                {
                    _IsUsedDefault = false;
                }
                else {//UsedProperty == 1{
                    _IsUsedDefault = true;
                };
                return _IsUsedDefault;
            }
            set {
                _IsUsedDefault = value;
                // Setting true forces IsUsed on first, so UsedProperty ends as 1.
                if (value == true)
                    IsUsed = true;
                _UsedProperty = _IsUsed ? _IsUsedDefault ? (decimal?)1 : (decimal?)0 : null;
                this.NotifyPropertyChanged(() => IsUsedDefault);

                IsChange = true;
            }
        }

        /// <summary>
        /// True after any change to the usage flags, even if the stored value ends up the same.
        /// </summary>
        public override bool NeedToSave
        {
            get
            {
                return IsChange || base.NeedToSave;
            }
        }

        /// <summary>
        /// Property order matters here. UsedProperty is copied first, then the IsUsed and
        /// IsUsedDefault setters rebuild it from the source's views. For a source at 1, IsUsed
        /// first yields 0 in the copy (its default field is still false), and IsUsedDefault then
        /// lifts it to 1. A source at 0 stays 0 and null stays null. Those setters also set
        /// IsChange, so every copy needs saving.
        /// </summary>
        public object Copy()
        {
            return new RSubProduct()
            {
                Name = this.Name,
                ID = this.ID,
                GroupName = this.GroupName,
                Currency = this.Currency,
                ProductStatus = this.ProductStatus,
                BACP = this.BACP,
                UsedProperty = this.UsedProperty,
                IsUsed = this.IsUsed,
                IsUsedDefault = this.IsUsedDefault
            };
        }
    }
}
