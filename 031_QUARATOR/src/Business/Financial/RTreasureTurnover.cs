/*
 * Models one debit or credit side of a complex treasure turnover: where the valuables are stored,
 * which typical treasure and state they are, how many units, what sum, and the individual
 * treasures behind those totals. Related objects are held as IDs and loaded lazily through
 * RBusinessObjectFactory on first read; setting an object writes its IDs back. When treasures join
 * or leave TreasureList, or their sum or unit count changes, the turnover recomputes its own
 * Amount or TreasureUnitCount. Saving writes the turnover record, then queued deletions, then the
 * current list. RTreasureComplexTurnoverList is a collection read by a stored procedure, filtered
 * by operation, document and virtual flag.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Collection;
using QUARATOR.Business.Core;
using QUARATOR.Business.Money;
using QUARATOR.Business.BankTopology;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.BankOperation;

namespace QUARATOR.Business.Financial
{
public class RTreasureTurnover : RBaseObject
{
    private RTreasureComplexTurnover objTreasureComplexTurnover;
    private bool bIsDebit = true;
    /// <summary>
    /// Treasures queued for deletion; they are written by VirtSave and also make NeedToSave true
    /// while any are queued.
    /// </summary>
    public RTreasureList DeleteTreasureList = new RTreasureList();
    private RTreasureList objTreasureList = new RTreasureList();
    private bool _NoAccounting;
    private decimal? nTreasureStoringPlaceID;
    private long? nTreasureStoringPlaceTypeID;
    private RObject objTreasureStoringPlace;
    private decimal? nTypicalTreasureID;
    private RTypicalTreasure objTypicalTreasure;
    private decimal? nTypicalTreasureStateID;
    private decimal? nTreasureUnitCount;
    private decimal? nAmountInMinimalUnits;
    private decimal? nCurrencyID;
    private RSum objAmount;
    private bool _PiecesRegister;

    public RTreasureTurnover(bool p_bIsDebit, RTreasureComplexTurnover p_objTreasureComplexTurnover)
        : base(true)
    {
        IsDebit = p_bIsDebit;
        TreasureComplexTurnover = p_objTreasureComplexTurnover;

        Initialize();
    }

    /// <summary>
    /// Unlike the first constructor, this one calls the default base constructor and also sets both
    /// register flags.
    /// </summary>
    public RTreasureTurnover(bool p_bIsDebit, bool trnu, bool trnm, RTreasureComplexTurnover p_objTreasureComplexTurnover)
    {
        IsDebit = p_bIsDebit;
        _PiecesRegister = trnu;
        NominalRegister = trnm;
        TreasureComplexTurnover = p_objTreasureComplexTurnover;

        Initialize();
    }

    /// <summary>
    /// Skips Initialize, so no collection handler is attached to the treasure list and list changes
    /// do not update the totals.
    /// </summary>
    public RTreasureTurnover()
        : base(true)
    {
    }

    /// <summary>
    /// Wires list changes to TreasureList_Changed, which keeps per-treasure subscriptions and
    /// totals in step.
    /// </summary>
    private void Initialize()
    {
        objTreasureList.CollectionChanged += TreasureList_Changed;
    }

    public RTreasureComplexTurnover TreasureComplexTurnover
    {
        get { return objTreasureComplexTurnover; }
        private set { objTreasureComplexTurnover = value; }
    }

    public bool IsDebit
    {
        get { return bIsDebit; }
        private set { bIsDebit = value; }
    }

    public bool IsCash
    {
        get
        {
            if (TypicalTreasure == null)
                return false;
            if (TypicalTreasure.Category.ID != 1) //гроши
                return false;
            if (TypicalTreasureStateID == 4)
                return false;
            return true;
        }
    }

    public bool IsCountOnly
    {
        // Only false when a register is kept and either no pieces register exists or the typical
        // treasure needs numbers or series. For example, PiecesRegister true, NominalRegister
        // false and IsNumberRequired true gives false; neither register gives true.
        get
        {
            if (PiecesRegister || NominalRegister)
            {
                // Reached only with a register kept; TypicalTreasure may not be set yet.
                if (!PiecesRegister || (TypicalTreasure != null && (TypicalTreasure.IsNumberRequired || TypicalTreasure.IsSeriesRequired)))
                    return false;
            }
            return true;
        }
    }

    public bool IsCashEditable
    {
        get { return IsCash && !NominalRegister; }
    }

    public bool IsCountEditable
    {
        get { return !IsCash && IsCountOnly; }
    }

    public bool NoAccounting
    {
        get { return _NoAccounting; }
        set { _NoAccounting = value; }
    }

    private decimal? TreasureStoringPlaceID
    {
        get { return nTreasureStoringPlaceID; }
        set { nTreasureStoringPlaceID = value; }
    }

    private long? TreasureStoringPlaceTypeID
    {
        get { return nTreasureStoringPlaceTypeID; }
        set { nTreasureStoringPlaceTypeID = value; }
    }

    public RObject TreasureStoringPlace
    {
        get
        {
            if (objTreasureStoringPlace == null)
            {
                // A null or non-positive ID leaves the place null, and the lookup is retried on
                // every read until it succeeds.
                if (TreasureStoringPlaceID != null && TreasureStoringPlaceID > 0 && TreasureStoringPlaceTypeID != null)
                {
                    // A positive type ID is resolved through the factory; if that throws, a bare
                    // RObject with the same ID and type stands in. A non-positive type ID skips
                    // the factory.
                    if (TreasureStoringPlaceTypeID > 0)
                    {
                        try
                        {
                            objTreasureStoringPlace = RBusinessObjectFactory.Current.GetObject(TreasureStoringPlaceID.Value, TreasureStoringPlaceTypeID.Value) as RObject;
                        }
                        catch
                        {
                            objTreasureStoringPlace = new RObject(TreasureStoringPlaceID.Value, TreasureStoringPlaceTypeID.Value);
                        }
                    }
                    else
                        objTreasureStoringPlace = new RObject(TreasureStoringPlaceID.Value, TreasureStoringPlaceTypeID.Value);
                }
            }
            return objTreasureStoringPlace;
        }
        set
        {
            objTreasureStoringPlace = value;
            if (objTreasureStoringPlace != null)
            {
                TreasureStoringPlaceID = objTreasureStoringPlace.ID;
                TreasureStoringPlaceTypeID = objTreasureStoringPlace.TypeID;
            }
            else
            {
                TreasureStoringPlaceID = null;
                TreasureStoringPlaceTypeID = null;
            }
        }
    }

    private decimal? TypicalTreasureID
    {
        get { return nTypicalTreasureID; }
        set { nTypicalTreasureID = value; }
    }


    public RTypicalTreasure TypicalTreasure
    {
        get
        {
            // Cached after the first successful load. With no positive ID but a known currency, a
            // typical treasure is built from the currency ID. It reads nCurrencyID rather than
            // CurrencyID, because the CurrencyID getter calls IsCash and this getter, which would
            // call back into each other.
            if (objTypicalTreasure == null)
            {
                if (TypicalTreasureID != null && TypicalTreasureID > 0)
                    objTypicalTreasure = RBusinessObjectFactory.Current.GetObject(TypicalTreasureID, typeof (RTypicalTreasure)) as RTypicalTreasure;
                else if(objTypicalTreasure == null && nCurrencyID != null)
                    objTypicalTreasure = new RTypicalTreasure(1, nCurrencyID.Value);
            }
            return objTypicalTreasure;
        }
        set
        {
            objTypicalTreasure = value;
            if (objTypicalTreasure != null)
                TypicalTreasureID = objTypicalTreasure.ID;
            else
                TypicalTreasureID = null;
        }
    }

    private decimal? TypicalTreasureStateID
    {
        get { return nTypicalTreasureStateID; }
        set { nTypicalTreasureStateID = value; }
    }

    public RTypicalTreasureState TypicalTreasureState
    {
        get
        {
            // Not cached: each read looks the state up again. A typical treasure with ID -1 falls
            // back to its first state when no state ID is set.
            if (TypicalTreasureStateID != null && TypicalTreasureStateID > 0 && TypicalTreasure != null)
                return TypicalTreasure.States.Find(TypicalTreasureStateID.Value);
            if (TypicalTreasure != null && TypicalTreasure.ID == -1)
                return TypicalTreasure.States.First();
            return null;
        }
        set
        {
            if (value == null)
                TypicalTreasureStateID = null;
            else
                TypicalTreasureStateID = value.TypicalState.StateID;
            NotifyPropertyChanged("TypicalTreasureState");
        }
    }

    [RValidateProperty()]
    public decimal? TreasureUnitCount
    {
        get { return nTreasureUnitCount; }
        set { nTreasureUnitCount = value; }
    }

    private decimal? AmountInMinimalUnits
    { get { return nAmountInMinimalUnits; } set { nAmountInMinimalUnits = value; } }

    private decimal? CurrencyID
    {
        get
        {
            // Filled lazily only for a new cash turnover, from the typical treasure's currency,
            // and kept once set.
            if (nCurrencyID == null && New && IsCash && TypicalTreasure != null && TypicalTreasure.Currency != null)
                nCurrencyID = TypicalTreasure.Currency.ID;
            return nCurrencyID;
        }
        set { nCurrencyID = value; }
    }

    public RSum Amount
    {
        get
        {
            // Built only when a positive currency ID is known, so Amount stays null until a
            // currency is set. The new sum is subscribed so that later edits to it reach the
            // backing fields.
            if (objAmount == null)
            {
                if (CurrencyID != null && CurrencyID > 0)
                {
                    objAmount = new RSum();
                    objAmount.Currency = RCurrency.GetCurrency(CurrencyID.Value);
                    if (AmountInMinimalUnits != null)
                        objAmount.AmountInMinimalUnit = AmountInMinimalUnits.Value;
                    objAmount.PropertyChanged += Amount_PropertyChanged;
                }
            }
            return objAmount;
        }
        set
        {
            // Unsubscribes the old sum so that its later edits no longer overwrite this turnover's
            // fields.
            if (objAmount != null)
                objAmount.PropertyChanged -= Amount_PropertyChanged;
            objAmount = value;
            if (objAmount != null)
            {
                // A non-null sum must carry a Currency, since its ID is read without a null check.
                AmountInMinimalUnits = objAmount.AmountInMinimalUnit;
                CurrencyID = objAmount.Currency.ID;
                objAmount.PropertyChanged += Amount_PropertyChanged;
            }
            else
            {
                AmountInMinimalUnits = null;
                CurrencyID = null;
            }
            NotifyPropertyChanged("Amount");
        }
    }

    /// <summary>
    /// Mirrors edits made inside the sum into the backing fields, writing them directly so that no
    /// further Amount notification is raised.
    /// </summary>
    private void Amount_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "Amount" || e.PropertyName == "AmountInMinimalUnit")
            nAmountInMinimalUnits = Amount.AmountInMinimalUnit;
        else if (e.PropertyName == "Currency")
        {
            if (Amount.Currency != null)
                nCurrencyID = Amount.Currency.ID;
            else
                nCurrencyID = null;
        }
    }

    public RTreasureList TreasureList
    {
        get
        {
            // Binds the list on first access once a complex turnover exists: the list gets the
            // parent and the debit or credit side and, for a stored turnover, loads its treasures.
            // After that the list's parent is set, so the load never repeats.
            if (objTreasureList.TreasureComplexTurnover == null && TreasureComplexTurnover != null)
            {
                objTreasureList.TreasureComplexTurnover = TreasureComplexTurnover;
                objTreasureList.TreasureDebitCredit = IsDebit ? TreasureDebitCreditFlag.Debit : TreasureDebitCreditFlag.Credit;
                if (!IsNew())
                    objTreasureList.Load();
            }
            return objTreasureList;
        }
        set
        {
            objTreasureList = value;
            NotifyPropertyChanged("TreasureList");
        }
    }

    private void TreasureList_Changed(object sender, NotifyCollectionChangedEventArgs Args)
    {
        // Any change carrying new items subscribes each added treasure to sum and count changes.
        if (Args.NewItems != null)
        {
            foreach (RTreasure objTreasure in Args.NewItems)
                objTreasure.PropertyChanged += TreasureTurnoverOnPropertyChanged;
        }
        else if (Args.Action == NotifyCollectionChangedAction.Remove)
        {
            foreach (RTreasure objTreasure in Args.OldItems)
                objTreasure.PropertyChanged -= TreasureTurnoverOnPropertyChanged;
            // Totals are recomputed after a removal only if they were already set, so a turnover
            // without a count or sum keeps none.
            if (TreasureUnitCount != null)
            {
                TreasureUnitCount = CalculateTreasureListCount();
                NotifyPropertyChanged("TreasureUnitCount");
            }
            if (Amount != null)
            {
                if (Amount.Amount != null)
                {
                    Amount = CalculateTreasureListSum();
                    NotifyPropertyChanged("Amount");
                }
            }
        }
    }

    private void TreasureTurnoverOnPropertyChanged(object sender, PropertyChangedEventArgs Args)
    {
        // Cash turnovers follow treasure sums and other turnovers follow unit counts; a change of
        // the other kind is ignored.
        if (Args.PropertyName == "TreasureSum" && IsCash)
        {
            Amount = CalculateTreasureListSum();
            NotifyPropertyChanged("Amount");
        }
        if (Args.PropertyName == "UnitCount" && !IsCash)
        {
            TreasureUnitCount = CalculateTreasureListCount();
            NotifyPropertyChanged("TreasureUnitCount");
        }
    }

    public bool PiecesRegister
    {
        get { return _PiecesRegister; }
        set { _PiecesRegister = value; }
    }

    public bool NominalRegister
    {
        get;
        set;
    }


    /// <summary>
    /// Needs TypicalTreasure, whose currency the result takes. Starts at zero and adds every
    /// treasure's sum amount: treasures of 100 and 250 give 350.
    /// </summary>
    public RSum CalculateTreasureListSum()
    {
        RSum objSum = new RSum();
        objSum.Currency = TypicalTreasure.Currency;
        objSum.Amount = 0;
        foreach (RTreasure objTreasure in TreasureList)
            objSum.Amount += objTreasure.TreasureSum.Amount;
        return objSum;
    }

    /// <summary>
    /// Adds every treasure's unit count, but a single null count makes the whole result 0: counts 3
    /// and 5 give 8, while 3, null and 5 give 0.
    /// </summary>
    public decimal CalculateTreasureListCount()
    {
        decimal nCount = 0;
        foreach (RTreasure objTreasure in TreasureList)
        {
            if (objTreasure.UnitCount != null)
                nCount += objTreasure.UnitCount.Value;
            else
            {
                nCount = 0;
                break;
            }
        }
        return nCount;
    }

    /// <summary>
    /// True when the record itself, the treasure list, or the queue of deletions needs writing.
    /// </summary>
    public override bool NeedToSave
    {
        get
        {
            if (base.NeedToSave)
                return true;
            if (TreasureList.Changed)
                return true;
            if (DeleteTreasureList.Count != 0)
                return true;
            return false;
        }
    }

    protected override void VirtSave(IRSaveProvider pConnection)
    {
        // Writes its own record only when new or changed, then the queued deletions, then any
        // treasures in the current list; DeleteTreasureList is not emptied here.
        if (New || Changed) base.VirtSave(pConnection);
        if (DeleteTreasureList.Count != 0) DeleteTreasureList.Save(pConnection);
        if (TreasureList.Count != 0) TreasureList.Save(pConnection);
    }
}

/// <summary>
/// Filled by the named stored procedure; the RServiceProperty members below supply its p_nOPID,
/// p_nSEID and p_VIRTUAL parameters.
/// </summary>
[RReadCollection("TREASUREREG.TreasureComplexTurnovers_Get", ColID = "n08fdid", AutoAddErrorParam = false)]
public class RTreasureComplexTurnoverList : RObjectCollection<RTreasureComplexTurnover>
{
    private decimal? bankOperationId;
    private decimal? operationDocumentId;
    private int _Virtual;

    /// <summary>
    /// A null operation or document leaves that filter ID null.
    /// </summary>
    public RTreasureComplexTurnoverList(IBankOperation p_objBankOperation, IOperationDocument p_objOperationDocument)
    {
        if (p_objBankOperation != null)
            BankOperationId = p_objBankOperation.ID;
        if (p_objOperationDocument != null)
            OperationDocumentId = p_objOperationDocument.ID;
    }

    public RTreasureComplexTurnoverList(decimal? p_BankOperation, decimal? p_OperationDocument)
    {
        BankOperationId = p_BankOperation;
        OperationDocumentId = p_OperationDocument;
    }

    /// <summary>
    /// Wraps existing turnovers without setting any filter.
    /// </summary>
    public RTreasureComplexTurnoverList(IEnumerable<RTreasureComplexTurnover> coll)
        : base(coll)
    {
    }

    public RTreasureComplexTurnoverList()
        : base()
    {
    }


    [RServiceProperty("p_nOPID")]
    private decimal? BankOperationId
    {
        get { return bankOperationId; }
        set { bankOperationId = value; }
    }

    [RServiceProperty("p_nSEID")]
    private decimal? OperationDocumentId
    {
        get { return operationDocumentId; }
        set { operationDocumentId = value; }
    }

    /// <summary>
    /// Passed as p_VIRTUAL and is 0 unless set.
    /// </summary>
    [RServiceProperty("p_VIRTUAL")]
    public int Virtual
    {
        get { return _Virtual; }
        set { _Virtual = value; }
    }
}
}
