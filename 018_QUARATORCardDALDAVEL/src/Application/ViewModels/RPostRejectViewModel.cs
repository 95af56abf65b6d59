/*
 * A view model for a phase screen that prepares a post-reject card transaction message. The
 * constructor reads two identifiers from the activity: the original card transaction id and the
 * accepted reject id. It shows an error box and terminates the activity if either is missing.
 * Record properties load their object on first read and cache it in a field, logging
 * RGeneralException failures through pr_putProtocolMessage. PostRejectMessage, the lookup
 * properties and the visibility flags are all derived from the cached CardTransaction and
 * CardTransactionRcvReject, and CodeErrs writes straight through to CardTransaction.ERRS.
 */
using QUARATOR.Business.Card;
using QUARATOR.Business.Address;
using QUARATOR.Business.BankTopology;
using QUARATOR.Card.Model.Implementation;
using QUARATOR.Common;
using System;
using System.Linq.Expressions;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.ViewModel.Core;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Activity.Core;
using QUARATOR.Card.DALDAVEL.Application.Activities;

namespace QUARATOR.Card.DALDAVEL.Application.ViewModels
{
  public class RPostRejectViewModel : RBaseEditablePhaseViewModel
  {
    private decimal _cardTransactionRcvRejectnId = 0;
    private RCardTransactionRcvReject _cardTransactionRcvReject = null;
    private decimal _cardTransactionId = 0;
    private RCardTransaction _cardTransaction = null;
    /// <summary>
    /// Id of an existing post-reject message; while it is zero or less, PostRejectMessage builds a
    /// new message from the reject instead of loading one.
    /// </summary>
    private decimal _idPostRejectTransactionId = 0;
    private RPostRejectCardTransaction _postRejectMessage = null;
    private RCardProgramm _cardProgram = null;
    private RProcessingCode _processingCode = null;
    private RCountry _aCONCountry = null;
    private RCountry _iCONCountry = null;
    private RFirmCategory _merchantCategoryCode = null;
    /// <summary>
    /// Set only by the MerchantCategoryCode getter, after its lookup succeeds or fails.
    /// </summary>
    private bool _isVisibleMCC = false;
    private bool _createNewMessage = false;

    public RPostRejectViewModel(IActivity activity)
      : base(activity)
    {
      RPostRejectActivity _currentActivity = (RPostRejectActivity)this.Activity;
      this.Title = "Создание повторного сообщения по принятому отказу по карточной транзакции";
      // Both the wrapper and its inner nullable must be present; Terminate is called but
      // construction still runs to the end.
      if (_currentActivity.S01MessageId == null || _currentActivity.S01MessageId.Value == null)
      {
        MessageBox.Show("Отсутствует идентификатор сообщения!", "Ошибка!", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
        this.Activity.Terminate();
      }
      else
      {
        this._cardTransactionId = _currentActivity.S01MessageId.Value.Value;
      }

      // Reads the first operation document, so ScriptState.OperationDocuments must hold at least
      // one entry; an id of zero or less counts as missing.
      if (_currentActivity.ScriptState.OperationDocuments[0].PrimaryObjectID > 0)
      {
        this._cardTransactionRcvRejectnId = _currentActivity.ScriptState.OperationDocuments[0].PrimaryObjectID;
      }
      else
      {
        MessageBox.Show("Отсутствует идентификатор принятого отказа!", "Ошибка!", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
        this.Activity.Terminate();
      }
    }

    /// <summary>
    /// Passed to CopyFromOriginal when a new post-reject message is built.
    /// </summary>
    public Decimal? nEMID
    {
      get { return ScriptState.EMID; }
    }

    public RCardTransactionRcvReject CardTransactionRcvReject
    {
      get
      {
        // The instance is stored in the field before Load runs, so if Load throws
        // RGeneralException the unloaded object stays cached and later reads do not retry. Other
        // exception types propagate to the caller.
        if (_cardTransactionRcvReject == null && _cardTransactionRcvRejectnId > 0)
        {
          try
          {
            _cardTransactionRcvReject = new RCardTransactionRcvReject(_cardTransactionRcvRejectnId);
            _cardTransactionRcvReject.Load();
          }
          catch (RGeneralException ex)
          {
            // ToString("F0") drops the fraction, so an id of 12345.00 is logged as "12345", with
            // ex.Message appended directly after it.
            RFinMessageEditViewModel.pr_putProtocolMessage("не удалось получить принятый отказ по карточной транзакцим с Ид: " + _cardTransactionRcvRejectnId.ToString("F0") + ex.Message, true);
          }
        }

        return _cardTransactionRcvReject;
      }

      set
      {
        _cardTransactionRcvReject = value;
        this.NotifyPropertyChanged(() => CardTransactionRcvReject);
      }
    }

    public RCardTransaction CardTransaction
    {
      get
      {
        // Same lazy pattern as CardTransactionRcvReject. Most lookup properties below read fields
        // of this object.
        if (_cardTransaction == null && _cardTransactionId > 0)
        {
          try
          {
            _cardTransaction = new RCardTransaction(_cardTransactionId);
            _cardTransaction.Load();
          }
          catch (RGeneralException ex)
          {
            RFinMessageEditViewModel.pr_putProtocolMessage("не удалось получить оригинальную транзакцию с Ид: " + _cardTransactionId.ToString("F0") + ex.Message, true);
          }
        }

        return _cardTransaction;
      }

      set
      {
        _cardTransaction = value;
        this.NotifyPropertyChanged(() => CardTransaction);
      }
    }
    
    [RValidateProperty]
    public RPostRejectCardTransaction PostRejectMessage
    {
      get
      {
        if (_postRejectMessage == null)
        {
          if (_idPostRejectTransactionId > 0)
          {
            try
            {
              _postRejectMessage = new RPostRejectCardTransaction(_idPostRejectTransactionId);
              _postRejectMessage.Load();
            }
            catch (RGeneralException ex)
            {
              RFinMessageEditViewModel.pr_putProtocolMessage("не удалось получить повторное сообщение с Ид: " + _idPostRejectTransactionId.ToString("F0") + ex.Message, true);
            }
          }
          else
          {
            // A new message is built only when the reject itself could be obtained; otherwise the
            // getter returns null and tries again on the next read.
            if (CardTransactionRcvReject != null)
            {
              _postRejectMessage = new RPostRejectCardTransaction(true);
            
              // Fills the new message from the reject's original transaction and its
              // NotOriginalExtension, together with nEMID.
              _postRejectMessage.CopyFromOriginal(this.CardTransactionRcvReject.OriginalCardTransaction, this.CardTransactionRcvReject.NotOriginalExtension, this.nEMID);
              // The existing SmartExtension only decides whether the message gets one. Its content
              // is a clone of a freshly created RCardTransactionSmartExtention, not a copy of the
              // transaction's extension.
              if (this.CardTransaction != null && this.CardTransaction.SmartExtension != null)
              {
                RCardTransactionSmartExtention _cardTransactionSmartExtention = new RCardTransactionSmartExtention(true);
                _postRejectMessage.SmartExtension = (RCardTransactionSmartExtention)_cardTransactionSmartExtention.Clone();
              }
            }
          }
        }

        return _postRejectMessage;
      }

      set
      {
        _postRejectMessage = value;
        this.NotifyPropertyChanged(() => PostRejectMessage);
      }
    }

    public RCardProgramm CardProgram
    {
      get
      {
        // An empty ESH9 leaves the program null. A program that is not found is replaced by a new
        // RCardProgramm(true), which is cached so the lookup is not repeated.
        if (_cardProgram == null && !String.IsNullOrEmpty(CardTransaction.ESH9))
        {
          _cardProgram = new RCardProgramm(CardTransaction.ESH9);
          try
          {
            _cardProgram.Load();
            
          }
          catch (RDBNotFoundException)
          {
            _cardProgram = new RCardProgramm(true);
          }
        }

        return _cardProgram;
      }
    }
    
    public RProcessingCode ProcessingCode
    {
      get
      {
        if (_processingCode == null)
        {
          // If P003 is null, nothing is cached, and the check runs again on every read.
          if (CardTransaction.P003 != null)
          {
            _processingCode = new RProcessingCode(CardTransaction.P003.Value);
            try
            {
              _processingCode.Load();
              
            }
            catch (RDBNotFoundException)
            {
              _processingCode = new RProcessingCode(true);
            }
          }
        }

        return _processingCode;
      }
    }
    
    public Boolean IsVisibleACON
    {
      // True only when the country was resolved and differs from RCountry.Empty.
      get { return this.ACONCountry != null && !this.ACONCountry.Equals(RCountry.Empty); }

    }

    public RCountry ACONCountry
    {
      get
      {
        if (_aCONCountry == null)
        {
          if (CardTransaction.ACON != null)
          {

            // A default RCountry is cached before the lookup, and it stays in place when the
            // country is not found.
            _aCONCountry = new RCountry();
            try
            {
              _aCONCountry = RCountry.GetCountry(CardTransaction.ACON.ID);

            }
            catch (RDBNotFoundException)
            {
            }

          }
        }

        return _aCONCountry;
      }
    }

    public Boolean IsVisibleICON
    {
      get { return this.ICONCountry != null && !this.ICONCountry.Equals(RCountry.Empty); }

    }

    public RCountry ICONCountry
    {
      get
      {
        if (_iCONCountry == null)
        {
          if (CardTransaction.ICON != null)
          {

            _iCONCountry = new RCountry();
            try
            {
              _iCONCountry = RCountry.GetCountry(CardTransaction.ICON.ID);

            }
            catch (RDBNotFoundException)
            {
              // When the country is not found, Empty is cached, which makes IsVisibleICON false.
              _iCONCountry = RCountry.Empty;
            }

          }
        }

        return _iCONCountry;
      }
    }

    public Boolean IsVisibleMCC
    {
      get { return this._isVisibleMCC; }
      set
      {
        this._isVisibleMCC = value;
        this.RaisePropertyChanged(() => this.IsVisibleMCC);
      }
    }

    public RFirmCategory MerchantCategoryCode
    {
      get
      {
        if (_merchantCategoryCode == null)
        {
          // Needs both P026 and a payment system from CardProgram. Auto-load is turned off so that
          // only the explicit two-key Load below queries the data.
          if (CardTransaction.P026 != null && !String.IsNullOrEmpty(CardProgram.PaymentSystem)) {
            _merchantCategoryCode = new RFirmCategory();
            _merchantCategoryCode.DisableAutoLoad = true;
            try { 
              _merchantCategoryCode.Load(CardProgram.PaymentSystem, CardTransaction.P026.Value );
              // A successful load shows the MCC block. On RGeneralException the block is hidden,
              // the failure is logged, and the unloaded instance stays cached, so it is not
              // retried.
              IsVisibleMCC = true;
            }
            catch (RGeneralException ex)
            {
              IsVisibleMCC = false;
              RFinMessageEditViewModel.pr_putProtocolMessage("не удалось получить описание для MCC=" + CardTransaction.P026.ToString() + " для платежной системы " + CardProgram.PaymentSystem + " " + ex.Message, true);
            }
          }
        }

        return _merchantCategoryCode;
      }
     
    }

    public String CardNumberMasked
    {
      get
      {
        // The masking itself is done by RCardBase.MakeMask on P002.
        return RCardBase.MakeMask(CardTransaction.P002);
      }
    }

    public String CodeErrs
    {
      get
      {
        return CardTransaction.ERRS;
      }
      set
      {
          // Writes into the cached CardTransaction. IsEnabledOkButton is notified too because it
          // is computed from this value.
          CardTransaction.ERRS = value;
        this.NotifyPropertyChanged(() => CodeErrs);
        this.NotifyPropertyChanged(() => IsEnabledOkButton);
        
      }
    }

 
    
    /// <summary>
    /// A plain flag stored in the view model; nothing else in this class reads it.
    /// </summary>
    public Boolean CreateNewMessage
    {
      get { return this._createNewMessage; }
      set
      {
        this._createNewMessage = value;
        this.NotifyPropertyChanged(() => this.CreateNewMessage);
      }
    }

    public Boolean IsEnabledOkButton
    {
      get
      {
        // Example: ERRS null or "" gives false; any non-empty code gives true.
        return !String.IsNullOrEmpty(CodeErrs);
      }
    }
  }

 
}
