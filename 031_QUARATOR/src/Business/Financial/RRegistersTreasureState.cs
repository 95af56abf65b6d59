/*
 * Business object for one register state record, keyed by department, department status, treasure
 * and treasure state, and holding the numbered and nominal enumeration flags plus an archive code.
 * It loads through TREASUREREG.RegisterTreasureState_GetCRS with the four keys as inputs, and it
 * saves and deletes through the matching Save and Delete procedures using the same keys. The flags
 * are stored as nullable numbers and exposed as nullable booleans. The treasure and its state are
 * resolved lazily from their IDs and cached.
 */
using System.Data;
using QUARATOR.Common;
using QUARATOR.BusinessFactory;

namespace QUARATOR.Business.Financial
{
    /// <summary>
    /// Each key property carries two RSavedProperty attributes: one maps the t24* column and the
    /// save/delete parameter, the other sends the value as a load input.
    /// </summary>
    [RSavedProcedure("TREASUREREG.RegisterTreasureState_Save", CallLoad = false)]
    [RLoadProcedure("TREASUREREG.RegisterTreasureState_GetCRS", AutoAddErrorParam = false)]
    [RDeleteProcedure("TREASUREREG.RegisterTreasureState_Delete")]
    [RSavedClassProperty("", "p_bNew", "New", SavedOraType = DbParameterType.orInteger, SavedDirection = ParameterDirection.Input)]
    public class RRegistersTreasureState : RBaseObject
    {
        /// <summary>
        /// Backing fields. Each obj* field caches the object resolved from the ID field declared
        /// before it, and both enumeration fields start as null, meaning unset.
        /// </summary>
        private decimal nMemberId;
        private decimal nMemberStatusCode;
        private decimal nTypicalTreasureID;
        private RTypicalTreasure objTypicalTreasure;
        private decimal nTreasureCategoryStateID;
        private RTreasureCategoryTypicalState objTypicalState;
        private decimal? nNumberedEnumeration = null;
        private decimal? nNominalEnumeration = null;
        private decimal nArhiveID;

        public RRegistersTreasureState() : base(false)
        {}

        /// <summary>
        /// Writes the backing fields directly, so no notifications fire, and sets DisableAutoLoad.
        /// Only department and status are filled, which are the two values RRegistersTreasureStates
        /// copies from such an object as its filter.
        /// </summary>
        public RRegistersTreasureState(decimal pMemberId, decimal pMemberStatusCode)
            : base(false)
        {
            nMemberId = pMemberId;
            nMemberStatusCode = pMemberStatusCode;
            base.DisableAutoLoad = true;
        }
        
        /// <summary>
        /// Goes through the property setters, so each one raises its notification and setting the
        /// treasure ID clears the cached treasure. DisableAutoLoad is left unchanged.
        /// </summary>
        public RRegistersTreasureState(decimal pMemberId, decimal pMemberStatusCode, decimal pTypicalTreasureID, decimal pTreasureCategoryStateID)
            : base(false)
        {
            MemberId = pMemberId;//t24mbid
            MemberStatusCode = pMemberStatusCode;//t24mbst
            TypicalTreasureID = pTypicalTreasureID;//t24trid
            TreasureCategoryStateID = pTreasureCategoryStateID;//t24trst
        }

        /// <summary>
        /// Конструктор для создания нового объекта
        /// </summary>
        public RRegistersTreasureState(bool bNew) : base(bNew)
        {}

        /// <summary>
        /// Инициализация
        /// </summary>
        private void Initialization()
        {
        }

        //отделение
        [RSavedProperty("t24mbid", "p_nMBID", DeleteName="p_nMBID")]
        [RSavedProperty("p_nMBID", "", LoadOraType = DbParameterType.orInteger, LoadDirection = ParameterDirection.Input)]
        public decimal MemberId
        {
            get
            {
                // Every persisted getter in this class calls CheckLoad before reading its field,
                // and no setter does.
                CheckLoad();
                return nMemberId;
            }
            set
            {
                nMemberId = value;
                NotifyPropertyChanged("MemberId");
            }
        }
        
        [RSavedProperty("t24mbst", "p_nMBST", DeleteName = "p_nMBST")]
        [RSavedProperty("p_nMBST", "", LoadOraType = DbParameterType.orInteger, LoadDirection = ParameterDirection.Input)]
        public decimal MemberStatusCode
        {
            get
            {
                CheckLoad();
                return nMemberStatusCode;
            }
            set
            {
                nMemberStatusCode = value;
                NotifyPropertyChanged("MemberStatusCode");
            }
        }

        /// <summary>
        /// Ключевой параметр - ценности
        /// </summary>
        [RSavedProperty("t24trid", "p_nTRID", DeleteName = "p_nTRID")]
        [RSavedProperty("p_nTRID", "", LoadOraType = DbParameterType.orInteger, LoadDirection = ParameterDirection.Input)]
        private decimal TypicalTreasureID
        {
            get
            {
                CheckLoad();
                return nTypicalTreasureID;
            }
            set
            {
                // Drops the cached treasure so the next read fetches it again. The notification
                // names TypicalTreasure rather than this private ID.
                nTypicalTreasureID = value;
                objTypicalTreasure = null;
                NotifyPropertyChanged("TypicalTreasure");
            }
        }

        /// <summary>
        /// Ценность
        /// </summary>
        public RTypicalTreasure TypicalTreasure
        {
            get
            {
                if (objTypicalTreasure == null)
                {
                    // Fetched through the business object factory by ID. A failed "as" cast gives
                    // null, which is not cached, so the fetch is repeated on later reads.
                    objTypicalTreasure = RBusinessObjectFactory.Current.GetObject(TypicalTreasureID, typeof(RTypicalTreasure)) as RTypicalTreasure;
                }
                return objTypicalTreasure;
            }
            set
            {
                // A non-null value writes its ID straight into the field. Null clears just the
                // cache and keeps the ID, so the next read fetches that treasure again.
                if (objTypicalTreasure != value)
                {
                    objTypicalTreasure = value;
                    if (objTypicalTreasure != null)
                    {
                        nTypicalTreasureID = objTypicalTreasure.ID;
                    }
                    NotifyPropertyChanged("TypicalTreasure");
                }

            }
        }

        /// <summary>
        /// Ключевой параметр - состояние ценности
        /// </summary>
        [RSavedProperty("t24trst", "p_nTRST", DeleteName = "p_nTRST")]
        [RSavedProperty("p_nTRST", "", LoadOraType = DbParameterType.orInteger, LoadDirection = ParameterDirection.Input)]
        public decimal TreasureCategoryStateID
        {
            get
            {
                CheckLoad();
                return nTreasureCategoryStateID;
            }
            set
            {
                nTreasureCategoryStateID = value;
                NotifyPropertyChanged("TreasureCategoryStateID");
            }
        }

        /// <summary>
        /// Cостояние
        /// </summary>
        public RTreasureCategoryTypicalState TypicalState
        {
            get
            {
                // The state is found once by the treasure's category and state ID, then kept even
                // if either changes, until TypicalState is set. TypicalTreasure must resolve to an
                // object.
                if (objTypicalState == null && TypicalTreasure.Category != null)
                {
                    objTypicalState = RTypicalTreasureState.TreasureCategoryTypicalStates.Find(TypicalTreasure.Category, TreasureCategoryStateID);
                }
                return objTypicalState;
            }
            set
            {
                // A non-null state copies its StateID into the backing field without
                // TreasureCategoryStateID's notification. Null clears the cache but keeps the ID.
                objTypicalState = value;
                if (objTypicalState != null)
                {
                    nTreasureCategoryStateID = objTypicalState.StateID;
                }
                NotifyPropertyChanged("TypicalState");
            }
        }

        /// <summary>
        /// The stored flag behind IsNumberedEnumeration: null means unset, 0 means false and any
        /// other value means true. This setter raises no notification; the wrapper does.
        /// </summary>
        [RSavedProperty("t24trnu", "p_nTRNU")]
        private decimal? NumberedEnumeration
        {
            get
            {
                CheckLoad();
                return nNumberedEnumeration;
            }
            set
            {
                nNumberedEnumeration = value;
            }
        }

        public bool? IsNumberedEnumeration
        {
            get
            {
                // Three states: null stays null, 0 reads as false and any other value as true. For
                // example, a stored 2 reads as true and becomes 1 only if the flag is set again.
                if (NumberedEnumeration == null)
                {
                    return null;
                }
                else
                {
                    if (NumberedEnumeration.Value == 0)
                        return false;
                    else
                        return true;
                }
            }
            set
            {
                // Writes 1 for true and 0 for false, so values set here round-trip exactly through
                // the getter.
                if (value == null)
                {
                    NumberedEnumeration = null;
                }
                else if (value == false)
                {
                    NumberedEnumeration = 0;
                }
                else
                {
                    NumberedEnumeration = 1;
                }
                NotifyPropertyChanged("IsNumberedEnumeration");
            }
        }

        /// <summary>
        /// Uses the same encoding as NumberedEnumeration, and this setter likewise raises no
        /// notification.
        /// </summary>
        [RSavedProperty("t24trnm", "p_nTRNM")]
        private decimal? NominalEnumeration
        {
            get
            {
                CheckLoad();
                return nNominalEnumeration;
            }
            set
            {
                nNominalEnumeration = value;
            }
        }

        public bool? IsNominalEnumeration
        {
            get
            {
                // Null stays null, 0 reads as false, and any non-zero value reads as true.
                if (NominalEnumeration == null)
                {
                    return null;
                }
                else
                {
                    if (NominalEnumeration.Value == 0)
                        return false;
                    else
                        return true;
                }
            }
            set
            {
                if (value == null)
                {
                    NominalEnumeration = null;
                }
                else if (value == false)
                {
                    NominalEnumeration = 0;
                }
                else
                {
                    NominalEnumeration = 1;
                }
                NotifyPropertyChanged("IsNominalEnumeration");
            }
        }

        /// <summary>
        /// Код архива
        /// </summary>
        [RSavedProperty("t24_arh", "p_nARH", SavedDirection = System.Data.ParameterDirection.InputOutput, SavedOraType = DbParameterType.orInteger)]
        private decimal ArhiveID
        {
            get
            {
                CheckLoad();
                return nArhiveID;
            }
            // Private and reached through its mapping, which is declared InputOutput on save so
            // the save call can return a value into it.
            set
            {
                nArhiveID = value;
            }
        }
    }
}
