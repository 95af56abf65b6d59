/*
 * Business object for one treasure register entry: department and status, treasure type and state,
 * nominal, count, series, number range and archive code. It loads through
 * TREASUREREG.RegisterTreasure_GetCRS keyed by p_nNDID, while both save and delete name
 * TREASUREREG.Dummy. Attributes map the persisted properties to t21* columns and p_* parameters.
 * The treasure, state and nominal objects are resolved lazily from the stored IDs and cached, and
 * TreasureAmount is computed on read rather than stored.
 */
using System;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Business.Financial
{
    /// <summary>
    /// The New flag is sent as p_bNew on save. ID travels as p_nNDID: as an input on load and as
    /// input-output on save, so the save call can return the ID.
    /// </summary>
    [RSavedProcedure("TREASUREREG.Dummy", CallLoad = false)]
    [RSavedClassProperty("", "p_bNew", "New", SavedOraType = DbParameterType.orInteger, SavedDirection = ParameterDirection.Input)]
    [RDeleteProcedure("TREASUREREG.Dummy")]
    [RLoadProcedure("TREASUREREG.RegisterTreasure_GetCRS", AutoAddErrorParam = false)]
    [RSavedClassProperty("p_nNDID", "p_nNDID","ID", LoadOraType = DbParameterType.orInteger, LoadDirection = ParameterDirection.Input, SavedOraType = DbParameterType.orInteger, SavedDirection=ParameterDirection.InputOutput)]
    public class RRegisterTreasure : RObject
    {
        /// <summary>
        /// Backing fields. Each obj* field caches the object resolved from the ID field declared
        /// just before it and is rebuilt on demand while it is null.
        /// </summary>
        private decimal nMemberId;
        private decimal nMemberStatusCode;
        private decimal nTypicalTreasureID;
        private RTypicalTreasure objTypicalTreasure;
        private decimal nTreasureCategoryStateID;
        private RTreasureCategoryTypicalState objTypicalState;

        private decimal nTypicalNominalID;
        private RTypicalTreasureNominal objTypicalNominal;

        private decimal nTreasureCount;
        private string sSeriesRange;
        private decimal? nLeftRange;
        private decimal? nRightRange;
        private decimal nArhiveID;

        /// <summary>
        /// Passes false to the base constructor and sets the type ID to 17. The bool overload
        /// below, which its summary ties to loading, does not call SetTypeID.
        /// </summary>
        public RRegisterTreasure()
            : base(false)
        {
            SetTypeID(17);
        }

        /// <summary>
        /// Для загрузки
        /// </summary>
        /// <param name="bNew"></param>
        public RRegisterTreasure(bool bNew)
            : base(bNew)
        {
        }

        //отделение
        [RSavedProperty("t21mbid", "p_nMBID", DeleteName = "p_nMBID")]
        public decimal MemberId
        {
            get
            {
                // Every persisted getter in this class calls CheckLoad before reading its field,
                // and no setter does, so assigning a value never triggers it.
                CheckLoad();
                return nMemberId;
            }
            set
            {
                nMemberId = value;
                NotifyPropertyChanged("MemberId");
            }
        }

        [RSavedProperty("t21mbst", "p_nMBST", DeleteName = "p_nMBST")]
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
        /// Ссылка на тип ценности
        /// </summary>
        [RSavedProperty("t21trid", "p_nTRID", DeleteName = "p_nTRID")]
        private decimal TypicalTreasureID
        {
            get
            {
                CheckLoad();
                return nTypicalTreasureID;
            }
            set
            {
                // Changing the ID drops the cached treasure, so the next TypicalTreasure read
                // fetches the matching one. The notification is raised for TypicalTreasure, not
                // for this private ID.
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
                    // Fetched through the business object factory by ID. If the factory returns
                    // another type, the "as" cast yields null; a null result is not cached, so the
                    // fetch is repeated on every read.
                    objTypicalTreasure = QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.GetObject(TypicalTreasureID, typeof(RTypicalTreasure)) as RTypicalTreasure;
                }
                return objTypicalTreasure;
            }
            set
            {
                // Only a different reference does anything. A non-null value writes its ID
                // straight into the field, bypassing the ID setter. Null clears only the cache and
                // keeps the old ID, so the next read fetches that treasure again.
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
        /// Ссылка на состояние ценности
        /// </summary>
        [RSavedProperty("t21trst", "p_nTRST", DeleteName = "p_nTRST")]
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
                // The state is looked up once by the treasure's category and
                // TreasureCategoryStateID, then kept even if either of them changes, until
                // TypicalState is assigned. TypicalTreasure must resolve to an object, because its
                // Category is read directly.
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
        /// Ссылка на номинал ценности
        /// </summary>
        [RSavedProperty("t21nmid", "p_nNMID")]
        public decimal TypicalNominalID
        {
            get
            {
                CheckLoad();
                return nTypicalNominalID;
            }
            set
            {
                // Unlike the other setters, this one raises no notification and leaves
                // objTypicalNominal in place, so a cached nominal keeps its old ID until
                // TypicalNominal is assigned.
                nTypicalNominalID = value;
            }
        }

        /// <summary>
        /// Номинала ценности
        /// </summary>
        public RTypicalTreasureNominal TypicalNominal
        {
            get
            {
                // The nominal is built locally rather than loaded: a new object receives this ID
                // and the current treasure. For example, ID 5 yields a cached nominal with
                // NominalID 5, while an ID of 0 or less gives null.
                if (objTypicalNominal == null && TypicalNominalID > 0)
                {
                    objTypicalNominal = new RTypicalTreasureNominal();
                    objTypicalNominal.NominalID = TypicalNominalID;
                    objTypicalNominal.TypicalTreasure = TypicalTreasure;
                }
                return objTypicalNominal;
            }
            set
            {
                // Keeps the ID in step with the object. Null resets the ID to 0, which the getter
                // then reads as no nominal.
                if (value != null)
                {
                    objTypicalNominal = value;
                    TypicalNominalID = objTypicalNominal.NominalID;
                }
                else
                {
                    objTypicalNominal = null;
                    TypicalNominalID = 0;
                }
                NotifyPropertyChanged("TypicalNominal");
            }
        }

        /// <summary>
        /// Количество ценностей
        /// </summary>
        [RSavedProperty("t21trcn", "p_nTRCN")]
        public decimal? TreasureCount
        {
            get
            {
                CheckLoad();
                return nTreasureCount;
            }
            set
            {
                // Stores the absolute value and maps null to 0, so the getter never returns null
                // or a negative number; setting -12, for example, stores 12.
                if (value != null)
                {
                    nTreasureCount = Math.Abs((decimal)value);
                }
                else
                {
                    nTreasureCount = 0;
                }
                NotifyPropertyChanged("TreasureCount");
            }
        }

        /// <summary>
        /// Общрая сумма
        /// </summary>
        public decimal? TreasureAmount
        {
            get
            {
                // The amount is UnitCount × count × the currency's CRCF, rounded to 2 places with
                // Math.Round's default banker's rounding. For example, UnitCount 50, count 3 and
                // CRCF 1.5 give 225.00; without a nominal the UnitCount factor drops out (3 × 1.5
                // = 4.50). With no currency the result is null. TypicalTreasure must resolve to an
                // object here.
                if (TreasureCount != null)
                {
                    if (TypicalNominal != null && TypicalTreasure.Currency != null)
                        return Math.Round(TypicalNominal.UnitCount * (decimal)TreasureCount * TypicalTreasure.Currency.CRCF, 2);
                    else if (TypicalTreasure.Currency != null)
                        return Math.Round((decimal)TreasureCount * TypicalTreasure.Currency.CRCF, 2);
                }
                return null;
            }
        }

        /// <summary>
        /// Серия ценности
        /// </summary>
        [RSavedProperty("t21trsr", "p_sTRSR")]
        public string SeriesRange
        {
            get
            {
                CheckLoad();
                // A null series, whether loaded or assigned, is replaced by an empty string on
                // read and stored back, so callers always get a non-null string.
                if (sSeriesRange == null)
                {
                    sSeriesRange = string.Empty;
                }
                return sSeriesRange;
            }
            set
            {
                sSeriesRange = value;
                NotifyPropertyChanged("SeriesRange");
            }
        }

        /// <summary>
        /// Левая граница
        /// </summary>
        [RSavedProperty("t21lrng", "p_nLRNG")]
        public decimal? LeftRange
        {
            get
            {
                CheckLoad();
                return nLeftRange;
            }
            set
            {
                // Nothing ties LeftRange to RightRange, and either bound may be null.
                nLeftRange = value;
                NotifyPropertyChanged("LeftRange");
            }
        }

        /// <summary>
        /// Правая граница
        /// </summary>
        [RSavedProperty("t21rrng", "p_nRRNG")]
        public decimal? RightRange
        {
            get
            {
                CheckLoad();
                return nRightRange;
            }
            set
            {
                nRightRange = value;
                NotifyPropertyChanged("RightRange");
            }
        }

        /// <summary>
        /// Код архива
        /// </summary>
        [RSavedProperty("t21_arh", "p_nARH", SavedDirection = System.Data.ParameterDirection.InputOutput, SavedOraType = DbParameterType.orInteger)]
        private decimal ArhiveID
        {
            get
            {
                CheckLoad();
                return nArhiveID;
            }
            // Private and reached through its RSavedProperty mapping, which is declared
            // InputOutput so the save call can return a value into it. The setter raises no
            // notification.
            set
            {
                nArhiveID = value;
            }
        }

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // Delegates entirely to the base save.
            base.VirtSave(pConnection);
        }
    }
}
