/*
 * Models a post-reject card transaction that is filled from an original transaction, edited
 * through validated properties, and saved together with two companion records. CopyFromOriginal
 * copies the original's fields into this object and rebuilds the non-original extension and the
 * clearing cycle record. VirtCheckValue then adds errors or warnings for edited properties by
 * property name. NeedToSave also reports changes in the companion records, and VirtSave writes
 * them after the base object so they can be linked to this.ID.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Money;
using System.Collections;
using QUARATOR.TypeManager;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Business.Address;
using QUARATOR.Card.Service;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Card.Model.Implementation;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.Card
{
  public class RPostRejectCardTransaction : RBaseCardNonOriginalTransaction, IPostRejectCardTransaction
  {
    #region - Fields -

    private static ICollection<MappedSaveableFieldProperty> _saveableCardTransactionProperties = null;

    private decimal? _origAmount = null;
    private decimal? _cardTransactionRcvRejectId = null;
    private RCardTransactionRcvReject _cardTransactionRcvReject = null;
    private RCardTransactionChangeableParametersCollection _cardTransactionChangeableParametersList = null;

    #endregion

    #region - Constructors -

    public RPostRejectCardTransaction(decimal id)
        : base(id)
    {
      this.Initialization();
    }

    public RPostRejectCardTransaction()
        : base(false)
    {
      this.Initialization();
    }

    public RPostRejectCardTransaction(bool bNew)
        : base(bNew)
    {
      this.Initialization();
    }

    /// <summary>
    /// Every constructor calls this to set TypeID to PostRejectCardTransaction, and
    /// CardTransactionChangeableParametersList reads TypeID to find the metadata type whose
    /// attributes it offers.
    /// </summary>
    protected void Initialization()
    {
          SetTypeID(RObjectStandardTypes.PostRejectCardTransaction);
    }
    #endregion - Constructors -

    #region - Properties -

    [RValidateProperty]
    public int? ReasonCode
    {
      get { return NotOriginalExtension.ReasonCode; }
      set
      {
        NotOriginalExtension.ReasonCode = value;
        base.RaisePropertyChanged<int?>(() => ReasonCode);
      }
    }
    public RReasonCodeCollection ReasonCodes { get; set; }
    [RValidateProperty]
    public bool IsReasonCodeNotInList { get; set; }

    private string _descriptionRC = null;
    [RValidateProperty]
    public string SelectedItemText
    {
      get
      {
        return _descriptionRC;
      }
      // Turns the text into ReasonCode: a description found in ReasonCodes gives that code.
      // Otherwise numeric text becomes the code and sets IsReasonCodeNotInList, so "12" gives code
      // 12 plus the flag, and a fractional value is truncated by the int cast. Any other text
      // clears ReasonCode. Null or empty text leaves both unchanged, and ReasonCodes must be set
      // before non-empty text is assigned.
      set
      {
        _descriptionRC = value;
        if (!String.IsNullOrEmpty(_descriptionRC))
        {
          RReasonCode _reasonCode = new RReasonCode();
          _reasonCode = ReasonCodes.GetItemByReasonDesc(_descriptionRC);
          if (_reasonCode != null)
          {
            ReasonCode = _reasonCode.ReasonCode;
            IsReasonCodeNotInList = false;
          }
          else
          {
            decimal val;
            if (CommonExt.TryParseToDecimal(_descriptionRC, out val))
            {
              ReasonCode = (int)val;
              IsReasonCodeNotInList = true;
            }
            else
            {
              ReasonCode = null;
              IsReasonCodeNotInList = false;
            }
          }
        }
        base.RaisePropertyChanged<string>(() => SelectedItemText);
      }
    }
    public decimal? OrigAmount
    {
      get { return _origAmount; }
      set
      {
        _origAmount = value;
        base.RaisePropertyChanged<decimal?>(() => OrigAmount);
      }
    }

    [RValidateProperty]
    public decimal? Amount
    {
      get { return TransactionSum.Amount; }
      set
      {
        TransactionSum.Amount = value;
        base.RaisePropertyChanged<decimal?>(() => Amount);
      }
    }
    [RValidateProperty]
    public string ES21
    {
      get { return NotOriginalExtension.MessTextBlock; }
      // After storing the text, the setter copies NotOriginalExtensionObject.MessTextBlock into
      // the clearing cycle record's TextMessage, so both records carry the message when they are
      // saved.
      set
      {
        NotOriginalExtension.MessTextBlock = value;
        ClearinngCycleRecordObject.TextMessage = NotOriginalExtensionObject.MessTextBlock;
        base.RaisePropertyChanged<string>(() => ES21);
      }
    }

    public RCardTransactionRcvReject CardTransactionRcvReject
    {
      get
      {
        // Loaded from its id on first access and then cached; with no id the property returns
        // null.
        if (_cardTransactionRcvReject == null && _cardTransactionRcvRejectId.HasValue)
        {
          _cardTransactionRcvReject = new RCardTransactionRcvReject(_cardTransactionRcvRejectId.Value);
        }
        return _cardTransactionRcvReject;
      }
    }

    public RCardTransactionChangeableParametersCollection CardTransactionChangeableParametersList
    {
      get
      {
        // Built once per instance. Every attribute of this type's metadata is offered, and the
        // collection keeps only the allowed names, with ShortName as the display name (an empty
        // ShortName falls back to attr.Name). If no metadata type is found, an empty collection is
        // cached.
        if (_cardTransactionChangeableParametersList == null)
        {
          _cardTransactionChangeableParametersList = new RCardTransactionChangeableParametersCollection();
          IMetadataType rootType = RTypePull.GetMetadataType((RObjectStandardTypes)this.TypeID);
          if (rootType != null)
          {
            foreach (IAttribute item in rootType.AllAttributes)
            {
              _cardTransactionChangeableParametersList.Add(item, item.ShortName);
            }
          }
        }
        return _cardTransactionChangeableParametersList;
      }
    }
    #endregion - Properties -

    #region - Overrides -

    public override bool NeedToSave
    {
      // This parses as base.NeedToSave || !(A && B), where A or B holds when its record is null or
      // unchanged. The result is therefore true when the base needs saving, or when either
      // companion record exists and has Changed set.
      get { return base.NeedToSave || ((NotOriginalExtensionObject == null || !NotOriginalExtensionObject.Changed) && (ClearinngCycleRecordObject == null || !ClearinngCycleRecordObject.Changed) ? false : true); }
    }

    protected override void VirtSave(IRSaveProvider pConnection)
    {
      // The base save runs first, so new companion records are linked to the ID in effect after
      // it. The clearing record takes its date from P012, and both records are then saved through
      // the same provider on every call.
      base.VirtSave(pConnection);
      if (this.New)
      {
        NotOriginalExtensionObject.StateRefference = this.ID;
        ClearinngCycleRecordObject.StateRefference = this.ID;
        ClearinngCycleRecordObject.TrDateTime = P012;
      }
      NotOriginalExtensionObject.Save(pConnection);
      ClearinngCycleRecordObject.Save(pConnection);
    }

    protected override QUARATOR.Core.IErrorCollection VirtCheckValue(string propName, object propValue)
    {
      // Adds checks to the base result by property name; any name not handled below returns the
      // base collection unchanged.
      IErrorCollection errCol = base.VirtCheckValue(propName, propValue);
      switch (propName)
      {
        case "ReasonCode":
          {
            // A null or negative ReasonCode is an error, while zero is accepted.
            if (ReasonCode == null || ReasonCode < 0)
            {
              IError err = new RError("TEXT", "Не задан код причины отмены");
              errCol.Add(err);
            }
          }

          break;
        case "SelectedItemText":
          {
            if (ReasonCode == null || (ReasonCode < 0))
            {
              IError err = new RError("TEXT", "Не задан код причины отмены");
              errCol.Add(err);
            }
            // This repeats the ReasonCode error check and adds a warning when the code came from
            // numeric text rather than from ReasonCodes.
            if (IsReasonCodeNotInList)
            {
              IError err = new RWarning("TEXT", "Указанный код причины отсутствует в списке доступных кодов");
              errCol.Add(err);
            }

          }
          break;
        case "Amount":
          {
            // The amount must be above zero, and going above OrigAmount only gives a warning,
            // which is skipped while OrigAmount is null. With OrigAmount 100, an Amount of 120
            // warns and an Amount of 0 is an error.
            if (TransactionSum.Amount == null || (TransactionSum.Amount <= 0))
            {
              IError err = new RError("TEXT", "Не задана сумма отмены");
              errCol.Add(err);
            }
            if (_origAmount != null && (TransactionSum.Amount > _origAmount))
            {
              IError err = new RWarning("TEXT", "Сумма отмены превышает сумму оригинальной операции");
              errCol.Add(err);
            }
          }
          break;

        case "ES21":
          {
            // Null text passes, and 101 or more characters is an error.
            if (ES21 != null && ES21.Length > 100)
            {
              IError err = new RError("TEXT", "Длина текстового сообщения не может превышать 100 символов");
              errCol.Add(err);
            }
          }
          break;
        
        default:
          {
          }
          break;
      }
      return errCol;
    }
    #endregion - Overrides -

    #region - Methods -

    #region - Public Methods -

    
    public void CopyFromOriginal(RCardTransaction pRCardTransaction, RCardTransactionNotOriginal pNotOriginalExtension, decimal? nEMID)
    {

      if (pRCardTransaction != null)
      {
        //  Перезаписываем неаторизационные поля отменяемой транзакции в эту транзакцию - 
        //  для того, чтобы при обработке операции на сегменте было достаточно уже на входе
        //  обладать всей необходимой информацией

        //      copying card transaction authorization fields
        P002 = pRCardTransaction.P002 == null ? null : string.Copy(pRCardTransaction.P002);
        ESH9 = pRCardTransaction.ESH9 == null ? null : string.Copy(pRCardTransaction.ESH9);
        PSFL = pRCardTransaction.PSFL == null ? null : string.Copy(pRCardTransaction.PSFL);
        P043 = pRCardTransaction.P043 == null ? null : string.Copy(pRCardTransaction.P043);

        //      copying unauthorization fields
        P031 = pRCardTransaction.P031 == null ? null : string.Copy(pRCardTransaction.P031);
        P022 = pRCardTransaction.P022 == null ? null : string.Copy(pRCardTransaction.P022);
        P037 = pRCardTransaction.P037 == null ? null : string.Copy(pRCardTransaction.P037);
        SH06 = pRCardTransaction.SH06 == null ? null : string.Copy(pRCardTransaction.SH06);
        ADCI = pRCardTransaction.ADCI == null ? null : string.Copy(pRCardTransaction.ADCI);
        P123 = pRCardTransaction.P123 == null ? null : string.Copy(pRCardTransaction.P123);
        SRVI = pRCardTransaction.SRVI == null ? null : string.Copy(pRCardTransaction.SRVI);
        P041 = pRCardTransaction.P041 == null ? null : string.Copy(pRCardTransaction.P041);
        P042 = pRCardTransaction.P042 == null ? null : string.Copy(pRCardTransaction.P042);
        TRNT = pRCardTransaction.TRNT == null ? null : string.Copy(pRCardTransaction.TRNT);

        // These value fields are assigned directly, while the string fields above get new
        // instances through string.Copy, with null kept as null.
        P026 = pRCardTransaction.P026;
        P003 = pRCardTransaction.P003;
        P032 = pRCardTransaction.P032;
        MBID = pRCardTransaction.MBID;
        P013 = pRCardTransaction.P013;
        P014 = pRCardTransaction.P014;
        P023 = pRCardTransaction.P023;
        P009 = pRCardTransaction.P009;
        ABIN = pRCardTransaction.ABIN;
        ILVC = pRCardTransaction.ILVC;
        GAID = pRCardTransaction.GAID;
        IIDC = pRCardTransaction.IIDC;


        // The original's ACON and ICON must be non-null because Clone is called on them; the
        // clones keep this object's countries separate from the original's.
        ACON = (ICountry)pRCardTransaction.ACON.Clone();
        ICON = (ICountry)pRCardTransaction.ICON.Clone();

        //money fields
        ((RSum)TransactionSum).CopyFromSum(pRCardTransaction.TransactionSum);
        ((RSum)SubmissionTransactionSum).CopyFromSum(pRCardTransaction.SubmissionTransactionSum);
        ((RSum)TCCA).CopyFromSum(pRCardTransaction.TCCA);

        // nEMID must have a value, because .Value throws InvalidOperationException when it is
        // null.
        OPRI = nEMID.Value;
        TPRF = pRCardTransaction.TPRF;
        // These fields are set to fixed values instead of being copied, and P024 must be set
        // before the clearing record reads it below.
        P024 = 290;
        MTID = pRCardTransaction.MTID;
        ERRS = string.Empty;
        OPID = null;
        SCDE = 1;
        BTCH = null;
        // The extension is replaced with one built from the original's values, and
        // OriginalChargReason comes from pNotOriginalExtension when one is given, otherwise it is
        // null.
        NotOriginalExtensionObject = new RCardTransactionNotOriginal(
          pRCardTransaction.P011,
          pRCardTransaction.P012,
          pRCardTransaction.MTID,
          pRCardTransaction.P032,
          pRCardTransaction.TransactionSum,
          pRCardTransaction.SubmissionTransactionSum,
          pNotOriginalExtension != null ? pNotOriginalExtension.OriginalChargReason : null, true);

        // OSTRF links the clearing record to the original's ID on every call. The other fields are
        // filled only for a new object, from values assigned above in this method, so they must
        // stay after those assignments.
        ClearinngCycleRecordObject.OSTRF = Convert.ToDecimal(pRCardTransaction.ID);
        if (this.New)
        {
          ClearinngCycleRecordObject.AcqRefData = P031;
          ClearinngCycleRecordObject.TypeRefference = TPRF;
          ClearinngCycleRecordObject.StateCode = 1;
          ClearinngCycleRecordObject.MTID = MTID;
          ClearinngCycleRecordObject.FuncCode = P024;
        }
      }
    }

    #endregion - Public Methods -

    #endregion - Methods -
  }
}
