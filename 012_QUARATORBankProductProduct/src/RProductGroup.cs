/*
 * Defines a standard contract group whose ID and name are persisted through class-level
 * attributes. Its owner type is saved as a number and exposed both raw and as a standard
 * collection item, and a shared Empty instance stands for the unset group.
 */
using System;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Collection;


namespace QUARATOR.BankProduct.Product
{
    /// <summary>Группа типового договора</summary>
	[RLoadProcedure("PRODUCT.GET_T30_CRS", AutoAddErrorParam = false)]
	[RSavedClassProperty("t30bpgn", "p_sBPGN", "Name")]
    [RSavedClassProperty("P_BPGI", "P_BPGI", "ID", LoadOraType = DbParameterType.Number, LoadDirection = ParameterDirection.Input, SavedOraType = DbParameterType.Number, SavedDirection = ParameterDirection.InputOutput)]
    public class RProductGroup : RObject
    {
		#region Поля класса
        private decimal nOwnerTypeID;
        #endregion

        #region Конструкторы

        public RProductGroup() : base() {
        }
        public RProductGroup(decimal ID) : base(ID) {            
        }
        public RProductGroup(decimal ID, string Name) : base(ID, Name) {
            // A group built with an ID and a name is marked New, and Empty is built this way.
            this.New = true;
        }

        protected override void Initialize()
        {
            base.Initialize();
            // A fixed type ID is set each time the object is initialized.
            this.TypeID = 1070;
        }



        #endregion

		#region Свойства
        /// <summary>Тип владельца</summary>
        [RSavedProperty("t30mbst", "p_nMBST")]
        public decimal OwnerTypeID
        {
            get
            {
                this.CheckLoad();
                return this.nOwnerTypeID;
            }
            set
            {
                this.nOwnerTypeID = value;
                // Notifies OwnerType, because that property is computed from this value.
                this.NotifyPropertyChanged("OwnerType");
            }
        }
        /// <summary>Тип владельца</summary>
        public RStandardCollectionItem OwnerType
        {
            get
            {
                // Looked up on each read with no caching; Convert.ToInt32 rounds a fractional ID
                // to the nearest even integer and throws OverflowException outside the Int32
                // range.
                return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.PARTNER_BALANCE_OWNER_TYPE).FindByID(Convert.ToInt32(this.OwnerTypeID)); ;
            }
            set
            {
                if (value != null)
                {
                    // Null is rejected; otherwise the field is written directly.
                    this.nOwnerTypeID = value.ID;
                }
                else
                {
                    throw new ArgumentNullException("Недопустимое значение для свойства OwnerType объекта класса 'Группа типового договора'");
                }
                this.NotifyPropertyChanged("OwnerType");
            }
        }

        private static RProductGroup _empty;
        public static RProductGroup Empty
        {
            get
            {
                if (_empty == null)
                {
                    // Created once with ID 0 and shared by all callers, so any change to Empty is
                    // seen everywhere.
                    _empty = new RProductGroup(0, "<не задана>");
                }

                return _empty;
            }
        }
        #endregion
    }
}
