/*
 * Defines the treasure business object, which is saved, loaded and deleted through the stored
 * procedures named in its class attributes, along with a typical-treasure collection, a treasure
 * list bound to one complex turnover and direction, and two service adapters. RTreasure keeps raw
 * identifiers in saved properties whose getters call CheckLoad first. Related objects (complex
 * turnover, typical treasure, nominal, state) are resolved lazily from those identifiers and
 * cached. Count is stored as magnitude plus sign, and the sum and right range are derived on read.
 * Stock lists come from the debit or credit turnover's storing place, chosen by the direction
 * flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Business.Money;

namespace QUARATOR.Business.Financial
{
    /// <summary>
    /// Бизнес объект ценности
    /// </summary>
    [RSavedClassProperty("n09comm", "p_sCOMM", "Name")]
    [RSavedClassProperty("", "p_bNew", "New",
        SavedOraType = DbParameterType.NUMBER,
        SavedDirection = ParameterDirection.Input),
    RSavedClassProperty("p_nNDID", "p_nNDID", "ID",
        LoadOraType = DbParameterType.NUMBER,
        SavedOraType = DbParameterType.NUMBER,
        SavedDirection = ParameterDirection.InputOutput,
        LoadDirection = ParameterDirection.Input)]
    [RSavedProcedure("TREASUREREG.Treasure_Save", CallLoad = false)]
    [RLoadProcedure("TREASUREREG.Treasure_GetCRS", AutoAddErrorParam = false)]
    [RDeleteProcedure("TREASUREREG.Treasure_Delete")]
    public class RTreasure : RObject
    {

        /// <summary>
        /// Backing field for the complex turnover id saved as p_nFDID; like every saved getter in
        /// this class, its getter calls CheckLoad before returning the field.
        /// </summary>
        decimal nTreasureComplexTurnoverID;
        /// <summary>
        /// Идентификатор комплексного оборота ценностей
        /// </summary>
        [RSavedProperty("n09fdid", "p_nFDID")]
        private decimal TreasureComplexTurnoverID
        {
            get
            {
                CheckLoad();
                return nTreasureComplexTurnoverID;
            }
            set
            {
                nTreasureComplexTurnoverID = value;
            }
        }

        /// <summary>
        /// Комплексный оборот, отражающий перемещение ценности
        /// </summary>
        public RTreasureComplexTurnover ComplexTurnover
        {
            get
            {
                // The turnover is fetched only when nothing is cached and the stored id is
                // positive, so an id of 0 yields null; reading the id here goes through CheckLoad.
                if (objComplexTurnover == null && TreasureComplexTurnoverID > 0)
                {
                    // The as cast gives null if the factory returns another type; a null result is
                    // not cached, so the next read asks the factory again.
                    objComplexTurnover = RBusinessObjectFactory.Current.GetObject(TreasureComplexTurnoverID, 1068) as RTreasureComplexTurnover;
                }

                return objComplexTurnover;
            }
            set 
            {
                // Null is rejected with an exception; otherwise the cached object and the saved id
                // are set together, so the id persisted always matches the object assigned.
                if (value != null)
                {
                    objComplexTurnover = value;
                    TreasureComplexTurnoverID = objComplexTurnover.ID;
                }
                else
                    throw new ArgumentNullException("Ценность не может существовать отдельно от комплексного оборота");

                NotifyPropertyChanged("ComplexTurnover");
            }
        }
        RTreasureComplexTurnover objComplexTurnover;

        /// <summary>
        /// Уникальный идентификатор типовой ценности
        /// </summary>
        decimal nTypicalTreasureID;
        [RSavedProperty("n09trid", "p_nTRID")]
        private decimal TypicalTreasureID
        {
            get
            {
                CheckLoad();
                return nTypicalTreasureID;
            }
            set
            {
                nTypicalTreasureID = value;
            }
        }

        RTypicalTreasure objTypicalTreasure;
        /// <summary>
        /// Типовая ценность
        /// </summary>
        public RTypicalTreasure TypicalTreasure
        {
            get
            {
                // Same lazy pattern as ComplexTurnover, but resolved by type; a zero id leaves
                // this null, and several getters below dereference it without a check.
                if (objTypicalTreasure == null && TypicalTreasureID > 0)
                {
                    objTypicalTreasure = RBusinessObjectFactory.Current.GetObject(TypicalTreasureID, typeof(RTypicalTreasure)) as RTypicalTreasure;
                }

                return objTypicalTreasure;
            }
            set
            {
                if (value != null)
                {
                    objTypicalTreasure = value;
                    TypicalTreasureID = objTypicalTreasure.ID;
                    // Dropping the cached sum makes TreasureSum rebuild its RSum with the new
                    // typical treasure's currency on the next read.
                    _TreasureSum = null;
                }
                else
                    throw new ArgumentNullException("Для ценности должна быть указана типовая ценность");

                NotifyPropertyChanged("TypicalTreasure");
                NotifyPropertyChanged("TreasureSum");
            }
        }

        decimal nPhaseID;
        /// <summary>
        /// Идентификатор фазы
        /// </summary>
        [RSavedProperty("n09phid", "p_nPHID")]
        public decimal PhaseID
        {
            get
            {
                CheckLoad();
                return nPhaseID;
            }
            set
            {
                nPhaseID = value;
                NotifyPropertyChanged("PhaseID");
            }
        }

        decimal nOperationID;
        /// <summary>
        /// Идентификатор операции
        /// </summary>
        [RSavedProperty("n09opid", "p_nOPID")]
        public decimal OperationID
        {
            get
            {
                CheckLoad();
                return nOperationID;
            }
            set
            {
                nOperationID = value;
                NotifyPropertyChanged("OperationID");
            }
        }

        /// <summary>
        /// Количество
        /// </summary>
        decimal nUnitCount;
        /// <summary>
        /// Sign of the count (-1, 0 or 1 when set through UnitCount); nUnitCount holds only the
        /// magnitude.
        /// </summary>
        int _SignUnitCount;
        [RSavedProperty("n09trcn", "p_nTRCN")]
        public decimal? UnitCount
        {
            get
            {
                CheckLoad();
                // Never null: the product of magnitude and sign, so a stored null comes back as 0.
                return nUnitCount * _SignUnitCount;
            }
            set
            {
                if (value != null)
                {
                    // Example: setting -5 stores magnitude 5 and sign -1, and the getter returns 5
                    // * -1 = -5.
                    nUnitCount = Math.Abs((decimal)value);
                    _SignUnitCount = Math.Sign((decimal)value);
                }
                else
                {
                    // Null clears both parts, so the sum and the right range derived from the
                    // count fall back to zero-count behaviour.
                    nUnitCount = 0;
                    _SignUnitCount = 0;
                }
                
                NotifyPropertyChanged("UnitCount");
                NotifyPropertyChanged("TreasureSum");
                // RightRange is derived from the count for new objects, so listeners are told to
                // re-read it.
                NotifyPropertyChanged("RightRange");
            }
        }

        /// <summary>
        /// Reads and writes the magnitude directly without CheckLoad; the sign is left untouched,
        /// so while the sign is 0 (its default, or after a null UnitCount) UnitCount still reads 0.
        /// </summary>
        public decimal UnsignedCount
        {
            get
            {
                return nUnitCount;
            }
            set
            {
                nUnitCount = Math.Abs(value);
                NotifyPropertyChanged("UnsignedCount");
                NotifyPropertyChanged("TreasureSum");
                NotifyPropertyChanged("RightRange");
            }
        }
            
        public int SignUnitCount
        {
            get
            {
                // Reading UnitCount here routes through its CheckLoad before the sign field is
                // returned.
                decimal? nUnitCount = UnitCount;
                return _SignUnitCount;
            }
            set
            {
                // The value is stored as given and used as the multiplier in UnitCount; for
                // example sign 2 with magnitude 5 makes UnitCount 10.
                _SignUnitCount = value;
                NotifyPropertyChanged("SignUnitCount");
                NotifyPropertyChanged("TreasureSum");
            }
        }


        /// <summary>
        /// Номер серии
        /// </summary>
        string sSeriesRange;
        [RSavedProperty("n09trsr", "p_sTRSR")]
        public string SeriesRange
        {
            get
            {
                CheckLoad();
                // A null field is replaced by an empty string and written back, so this getter
                // never returns null.
                if (sSeriesRange == null)
                {
                    sSeriesRange = String.Empty;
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
        /// Левый диапазон ценностей
        /// </summary>
        decimal? nLeftRange;
        [RSavedProperty("n09lrng", "p_nLRNG")]
        public decimal? LeftRange
        {
            get
            {
                CheckLoad();
                return nLeftRange;
            }
            set
            {
                nLeftRange = value;
                NotifyPropertyChanged("LeftRange");
                NotifyPropertyChanged("RightRange");
            }
        }

        /// <summary>
        /// Правый диапазон ценностей
        /// </summary>
        decimal? nRightRange;
        [RSavedProperty("n09rrng", "p_nRRNG")]
        public decimal? RightRange
        {
            get
            {
                // Вычисляем правую границу ценностей на лету для того, чтобы была верно рассчитана сумма операции
                if (LeftRange != null && UnsignedCount > 0 && this.IsNew() && !TypicalTreasure.IsPieceRegistration)
                {
                    // Example: LeftRange 100 and UnsignedCount 25 give 100 + 25 - 1 = 124; the
                    // result overwrites the field, replacing any value set earlier while these
                    // conditions hold.
                    nRightRange = LeftRange + UnsignedCount - 1;
                }
                else
                {
                    CheckLoad();
                }


                return nRightRange;
            }
            set
            {
                nRightRange = value;
                NotifyPropertyChanged("RightRange");
            }
        }

        decimal nArhiveID;
        /// <summary>
        /// InputOutput direction lets the save procedure return a value into this field.
        /// </summary>
        [RSavedProperty("n09_arh", "p_nARH",
        SavedDirection = ParameterDirection.InputOutput,
        SavedOraType = DbParameterType.NUMBER)]
        private decimal ArhiveID
        {
            get
            {
                CheckLoad();
                return nArhiveID;
            }
            set
            {
                nArhiveID = value;
            }
        }

        /// <summary>
        /// Уникальный идентификатор типового номминала ценностей
        /// </summary>
        decimal nTypicalNominalID;
        [RSavedProperty("n09nmid", "p_nNMID")]
        private decimal TypicalNominalID
        {
            get
            {
                CheckLoad();
                return nTypicalNominalID;
            }
            set
            {
                nTypicalNominalID = value;
            }
        }

        RTypicalTreasureNominal objTypicalNominal;
        /// <summary>
        /// Типовой номинал ценностей
        /// </summary>
        public RTypicalTreasureNominal TypicalNominal
        {
            get
            {
                // Unlike the other references, the nominal is not fetched from the factory: a new
                // object is built from the saved id and the current typical treasure, then cached.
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
                // Null is accepted here: it clears the cached nominal and sets the saved id to 0,
                // after which TreasureSum takes the no-nominal branch.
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
                NotifyPropertyChanged("TreasureSum");
                // BalanceRegisterTreasureList filters by nominal on every read, so a nominal
                // change alters its result.
                NotifyPropertyChanged("BalanceRegisterTreasureList");
            }
        }

        decimal nDebitCreditFlag;
        [RSavedProperty("n09dbcr", "p_nDBCR")]
        private decimal DebitCreditFlag
        {
            get
            {
                CheckLoad();
                return nDebitCreditFlag;
            }
            set
            {
                nDebitCreditFlag = value;
            }
        }

        /// <summary>
        /// Признак приема/отдачи ценностей
        /// </summary>
        public TreasureDebitCreditFlag DebitCredit
        {
            get
            {
                // The stored decimal is cast straight to the enum; the getter goes through
                // DebitCreditFlag, and so through CheckLoad.
                return (TreasureDebitCreditFlag)DebitCreditFlag;
            }
            set
            {
                DebitCreditFlag = Convert.ToDecimal(value);
                NotifyPropertyChanged("DebitCredit");
            }
        }

        /// <summary>
        /// Эмитент ценности
        /// </summary>
        string sTreasureIssuer;
        [RSavedProperty("n09emit", "p_sEMIT")]
        public string TreasureIssuer
        {
            get
            {
                CheckLoad();
                // Same null-to-empty normalisation as SeriesRange.
                if (sTreasureIssuer == null)
                {
                    sTreasureIssuer = String.Empty;
                }
                return sTreasureIssuer;
            }
            set
            {
                sTreasureIssuer = value;
                NotifyPropertyChanged("TreasureIssuer");
            }
        }

        /// <summary>
        /// Год ценности
        /// </summary>
        decimal? nYear;
        [RSavedProperty("n09year", "p_nYEAR")]
        public decimal? Year
        {
            get
            {
                CheckLoad();
                return nYear;
            }
            set
            {
                nYear = value;
                NotifyPropertyChanged("Year");
            }
        }

        /// <summary>
        /// Состояние контроля количества ценности
        /// </summary>
        decimal nTreasureState;
        /// <summary>
        /// Saved id of the state; the setter below stores the assigned state's
        /// TypicalState.StateID, and State resolves it back through the typical treasure's state
        /// list.
        /// </summary>
        [RSavedProperty("n09trst", "p_nTRST")]
        private decimal StateID
        {
            get
            {
                CheckLoad();
                return nTreasureState;
            }
            set
            {
                nTreasureState = value;
            }
        }

        RTypicalTreasureState objTypicalTreasureState;
        /// <summary>
        /// Состояние контроля количества ценности
        /// </summary>
        public RTypicalTreasureState State
        {
            get
            {
                if (objTypicalTreasureState == null && StateID > 0)
                {
                    // Requires TypicalTreasure to be set, because the state is looked up in its
                    // States list by the saved id.
                    objTypicalTreasureState = TypicalTreasure.States.Find(StateID);
                }

                return objTypicalTreasureState;
            }
            set
            {
                if (value != null)
                {
                    objTypicalTreasureState = value;
                    // The id stored comes from the nested TypicalState, and that is the key Find
                    // uses when the object is read back.
                    StateID = objTypicalTreasureState.TypicalState.StateID;
                }
                else
                    throw new ArgumentNullException("Не указано состояние ценности");

                NotifyPropertyChanged("State");
            }
        }


        RSum _TreasureSum;
        /// <summary>
        /// Сумма ценности
        /// </summary>
        public RSum TreasureSum
        {
            get
            {
                // The sum object is created once with the currency of the typical treasure; later
                // reads only recompute the amount; a change of typical treasure discards it so it
                // is rebuilt with the new currency.
                if (_TreasureSum == null)
                {
                    _TreasureSum = new RSum();
                    // The currency is taken once from the typical treasure when the sum object is
                    // built.
                    _TreasureSum.Currency = TypicalTreasure.Currency;
                }

                // если номинал не определён, пробуем рассчитать сумму через колличество ценностей
                if (TypicalNominal == null)
                {
                    // With no nominal, only category 1 uses the raw count as the amount; every
                    // other category gets 0.
                    if (TypicalTreasure.Category.ID == 1)
                    {
                        _TreasureSum.AmountInMinimalUnit = UnitCount;
                    }
                    else
                        _TreasureSum.AmountInMinimalUnit = 0;
                }
                else
                {
                    // Example: a nominal of 50 minimal units and UnitCount -3 give -150, so the
                    // sign of the count carries into the sum.
                    _TreasureSum.AmountInMinimalUnit = TypicalNominal.UnitCount * UnitCount;
                }

                // The same RSum instance is returned and updated on each read, so a caller holding
                // it sees the amount from the latest read.
                return _TreasureSum;
            } 
         }


        /// <summary>
        /// Список ценностей остатка по месту расчета ценностей
        /// </summary>
        List<RRegisterTreasure> objCurrentRegisterTreasureList;
        public List<RRegisterTreasure> BalanceRegisterTreasureList
        {
            get
            {
                if (objCurrentRegisterTreasureList == null)
                {
                    RRegisterTreasureList lstRegisterTreasure;
                    // Debit and Equivalent both take the stock on hand from the debit turnover's storing
                    // place; only the remaining direction uses the credit side.
                    if (DebitCredit == TreasureDebitCreditFlag.Debit || DebitCredit == TreasureDebitCreditFlag.Equivalent)
                        lstRegisterTreasure = new RRegisterTreasureList(ComplexTurnover.DebitTreasureTurnover.TreasureStoringPlace.ID, ComplexTurnover.DebitTreasureTurnover.TreasureStoringPlace.TypeID);
                    else
                        lstRegisterTreasure = new RRegisterTreasureList(ComplexTurnover.CreditTreasureTurnover.TreasureStoringPlace.ID, ComplexTurnover.CreditTreasureTurnover.TreasureStoringPlace.TypeID);
                    // The list is loaded from the database only on the first read; later reads
                    // reuse the cached, filtered result.
                    lstRegisterTreasure.Load();

                    // Keeps entries for this typical treasure (compared with ==) in the state's
                    // category state; this cache field is not reset anywhere here, so later
                    // changes to direction, typical treasure or state do not reload it.
                    objCurrentRegisterTreasureList = lstRegisterTreasure.Where(i => i.TypicalTreasure == TypicalTreasure && i.TypicalState.StateID == State.TreasureCategoryStateID).ToList();
                }

                // The nominal filter builds a new list on each read, while the no-nominal branch
                // returns the cached list itself, so callers then share it.
                if (TypicalNominal != null)
                    return objCurrentRegisterTreasureList.Where(i => i.TypicalNominalID == TypicalNominal.NominalID).ToList();
                else
                    return objCurrentRegisterTreasureList;
            }
        }

        /// <summary>
        /// Получение доступных номиналов при выдаче ценностей
        /// </summary>
        List<RTypicalTreasureNominal> objAvailableNominalsList;
        public List<RTypicalTreasureNominal> AvailableNominalsList
        {
            get
            {
                // This fills the same cache field as BalanceRegisterTreasureList, so whichever of
                // the two getters runs first decides its contents.
                if (objCurrentRegisterTreasureList == null)
                {
                    RRegisterTreasureList lstRegisterTreasure;
                    if (DebitCredit == TreasureDebitCreditFlag.Debit || DebitCredit == TreasureDebitCreditFlag.Equivalent)
                        lstRegisterTreasure = new RRegisterTreasureList(ComplexTurnover.DebitTreasureTurnover.TreasureStoringPlace.ID, ComplexTurnover.DebitTreasureTurnover.TreasureStoringPlace.TypeID);
                    else
                        lstRegisterTreasure = new RRegisterTreasureList(ComplexTurnover.CreditTreasureTurnover.TreasureStoringPlace.ID, ComplexTurnover.CreditTreasureTurnover.TreasureStoringPlace.TypeID);
                    lstRegisterTreasure.Load();

                    // This filter compares typical treasures by ID, whereas
                    // BalanceRegisterTreasureList compares them with ==.
                    objCurrentRegisterTreasureList = lstRegisterTreasure.Where(i => i.TypicalTreasure.ID == TypicalTreasure.ID && i.TypicalState.StateID == State.TreasureCategoryStateID).ToList();
                }

                // For Debit and Equivalent only nominals present in the stock on hand are offered;
                // otherwise every nominal of the typical treasure is offered. Both lists are
                // ordered from the largest unit count down.
                if (DebitCredit == TreasureDebitCreditFlag.Debit || DebitCredit == TreasureDebitCreditFlag.Equivalent)
                {
                    if (objCurrentRegisterTreasureList != null)
                    {
                        // Example: if stock holds nominals of 100 and 10 units and the typical
                        // treasure defines 500, 100 and 10, Debit offers [100, 10] while a credit
                        // direction offers [500, 100, 10].
                        objAvailableNominalsList = TypicalTreasure.Nominals.Where(i => objCurrentRegisterTreasureList.Any(x => x.TypicalNominal != null && x.TypicalNominal.NominalID == i.NominalID)).OrderByDescending(i => i.UnitCount).ToList();
                    }
                }
                else
                {
                    objAvailableNominalsList = TypicalTreasure.Nominals.OrderByDescending(i => i.UnitCount).ToList();
                }

                return objAvailableNominalsList;
            }
        }

        /// <summary>
        /// The parameterless constructor passes false to the base and runs Initialization; the flag
        /// constructor passes its argument and skips Initialization.
        /// </summary>
        public RTreasure()
            : base(false)
        {
            Initialization();
        }
        public RTreasure(Boolean bNew)
            : base(bNew)
        {
        }

        private void Initialization()
        {
        }

    }

    /// <summary>
    /// Loads typical treasures through the named read procedure, keyed by the t75trid column.
    /// </summary>
    [RReadCollection("TREASUREREG.TypicalTreasureList_GetCRS", AutoAddErrorParam = false, Method = 0, ColID = "t75trid")]
    public class RTypicalTreasureCollection : RObjectCollection<RTypicalTreasure>
    {
        public RTypicalTreasureCollection(IEnumerable<RTypicalTreasure> coll)
            : base(coll)
        {
        }

        public RTypicalTreasureCollection()
            : base()
        {
        }
    }

    /// <summary>
    /// Reads the treasures of one complex turnover and direction; the two service properties below
    /// supply p_nFDID and p_nDBCR for that read.
    /// </summary>
    [RReadCollection("TREASUREREG.TreasureList_Get", AutoAddErrorParam = false, ColID = "n09ndid")]
    public class RTreasureList : RObjectCollection<RTreasure>
    {
        RTreasureComplexTurnover objTreasureComplexTurnover;
        public RTreasureComplexTurnover TreasureComplexTurnover
        {
            get { return objTreasureComplexTurnover; }
            set { objTreasureComplexTurnover = value; }
        }

        TreasureDebitCreditFlag objTreasureDebitCredit;
        public TreasureDebitCreditFlag TreasureDebitCredit
        {
            get { return objTreasureDebitCredit; }
            set { objTreasureDebitCredit = value; }
        }

        [RServiceProperty("p_nFDID")]
        private decimal TreasureComplexTurnoverId
        {
            get
            {
                // Dereferences TreasureComplexTurnover, so the list must have been given a
                // turnover, as the two-argument constructor does, before a read that needs this
                // parameter.
                return TreasureComplexTurnover.ID;
            }
        }

        [RServiceProperty("p_nDBCR")]
        private decimal? TreasureDebitCreditFlag
        {
            get
            {
                // The enum is converted to its numeric value, so this parameter is never null
                // despite the nullable type.
                return (decimal)TreasureDebitCredit;
            }
        }

        /// <summary>
        /// Sets both inputs the read procedure needs: the owning turnover and the direction.
        /// </summary>
        public RTreasureList(RTreasureComplexTurnover p_objTreasureComplexTurnover, TreasureDebitCreditFlag p_objTreasureDebitCreditFlag)
            : base()
        {
            TreasureComplexTurnover = p_objTreasureComplexTurnover;
            TreasureDebitCredit = p_objTreasureDebitCreditFlag;
        }

        public RTreasureList(IEnumerable<RTreasure> coll)
            : base(coll)
        {
        }

        public RTreasureList()
        {
        }

        /// <summary>
        /// Удаление списка ценностей при отмене операции
        /// </summary>
        /// <param name="provider"></param>
        public override void Delete(QUARATOR.Common.IRSaveProvider provider)
        {
            // Only items that are not new are deleted through the provider, since new ones have
            // nothing stored; the snapshot is taken before any deletion.
            RTreasure[] lstTreasures = this.Where(i => !i.New).ToList().ToArray();
            foreach (RTreasure itrTreasure in lstTreasures)
            {
                itrTreasure.Delete(provider);
            }

            // Iterates a copy so that Remove does not change the sequence being enumerated; every
            // item, new or persisted, is taken out of the list.
            foreach (RTreasure itrTreasure in this.ToList())
            {
                this.Remove(itrTreasure);
            }
        }
    }

    /// <summary>
    /// Класс получения значения состояния ценности
    /// </summary>
    [RServiceName("TREASUREREG.GETREGPAR", AutoAddErrorParam = false)]
    public class CheckTreasureAdapter : RExecServiceAdapter
    {
        /// <summary>
        /// The C# property names differ from the parameter names they map to (DBID, DRID, DBST,
        /// DRST); the parameter names are what the service sees.
        /// </summary>
        [RServiceProperty("DBID")]
        public decimal MBID { get; set; }

        [RServiceProperty("DRID")]
        public decimal TRID { get; set; }

        [RServiceProperty("DBST")]
        public decimal MBST { get; set; }

        [RServiceProperty("DRST")]
        public decimal TRST { get; set; }

        decimal? _TRNU;
        /// <summary>
        /// Output parameter filled by the service call; is_pieces reads it.
        /// </summary>
        [RServiceProperty("TRNU", Direction = ParameterDirection.Output, OutDbType = DbParameterType.NUMBER)]
        public decimal? TRNU
        {
            get
            {
                return _TRNU;
            }
            set
            {
                _TRNU = value;
            }
        }

        decimal? _TRNM;
        /// <summary>
        /// Output parameter filled by the service call; is_nominal reads it.
        /// </summary>
        [RServiceProperty("TRNM", Direction = ParameterDirection.Output, OutDbType = DbParameterType.NUMBER)]
        public decimal? TRNM
        {
            get
            {
                return _TRNM;
            }
            set
            {
                _TRNM = value;
            }
        }

        /// <summary>
        /// Признак, что выбрана типовая ценность, которая контролируется по кусочно
        /// </summary>
        [RNonServiceProperty]
        public bool is_pieces
        {
            get
            {
                // True only for a non-null positive value; null, zero or a negative value give
                // false.
                if (_TRNU > 0 && _TRNU != null)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Признак, что выбрана номинальная ценность
        /// </summary>
        [RNonServiceProperty]
        public bool is_nominal
        {
            get
            {
                // Same rule as is_pieces, applied to TRNM.
                if (_TRNM > 0 && _TRNM != null)
                    return true;
                else
                    return false;
            }
        }
    }


    /// <summary>
    /// Класс получения очередного идентификатора ценности
    /// </summary>
    [RServiceName("TREASUREREG.GetSeqTRID", AutoAddErrorParam = false)]
    public class GetSeqID : RExecServiceAdapter
    {
        /// <summary>
        /// The only parameter of this adapter: an output that receives the next identifier after
        /// the service runs.
        /// </summary>
        [RServiceProperty("SeqID", Direction = ParameterDirection.Output, OutDbType = DbParameterType.NUMBER)]
        public decimal SeqID { get; set; }        
    }

}
