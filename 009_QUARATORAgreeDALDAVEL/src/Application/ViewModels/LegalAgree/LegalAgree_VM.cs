/*
 * View model for a legal-entity agreement screen, built on the base agreement view model. The
 * visibility of the payment sections is worked out from the bank product's special-conditions
 * value on first read and then kept in nullable fields. The payment-direction list is cut down by
 * the same value, and reading it can also set the agreement's external payment direction. Client
 * lookup starts a typical bank operation and shows a long-action state. When that operation ends,
 * the termination handler copies any nonzero result into the agreement's owner ID.
 */
using System;
using System.Linq;

using QUARATOR.Activity.Core;
using QUARATOR.Base;
using QUARATOR.Client;
using QUARATOR.Client.DALDAVEL;
using QUARATOR.Client.DALDAVEL.Helper;
using QUARATOR.Client.DALDAVEL.Service;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.RWS.Modal;
using QUARATOR.Core.RWS.OperationHandler;
using QUARATOR.CoreActivities;
using QUARATOR.Agree;
using QUARATOR.Business;
using QUARATOR.Business.Base;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Legal;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Agree.LegalAgree;
using QUARATOR.ReportGeneration;
using QUARATOR.Money;
using QUARATOR.Business.PaymentTemplate;

using System.Windows;
using System.Windows.Controls;
using QUARATOR.Business.Payment.Delegates;
using QUARATOR.Agree.DALDAVEL.Helper;
using QUARATOR.Agree.DALDAVEL.ViewModels;
using QUARATOR.Technology.Exchange.Generated.Document;
using QUARATOR.Core.RWS.OperationHandler;
using QUARATOR.Interfaces.Services.BankCardTransfer;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels.LegalAgree {
  using QUARATOR.Core.RWS;
  using QUARATOR.Core.RWS.RMessageHandler;

  public class LegalAgree_VM : RBaseAgreeViewModel {
    public LegalAgree_VM(IActivity activity,RLegalAgreeBase agree ) :base( activity,agree)  {  }
    /// <summary>
    /// Always reports false. The setter still forwards to the base property, but this override
    /// never reads that value back.
    /// </summary>
    protected override bool NeedSaveCard {
      get {  return false; }
      set { base.NeedSaveCard = value; }
    }
    /// <summary>
    /// These section flags are fixed at false here. Because they are virtual, derived view models
    /// can override them to show the sections.
    /// </summary>
    public virtual bool IsShowClientOrganisation { get {  return false; } }
    public virtual bool IsShowRoutingPayments {  get { return false; } }

    public virtual bool IsPercentStage { get { return false; } }
    public virtual bool IsAccountRemain { get { return false; } }
    public virtual bool IsAccountEndDate { get { return false; } }

    /// <summary>
    /// A null field means the value has not been worked out yet. Each getter fills its field on
    /// first read and returns the cached value from then on.
    /// </summary>
    bool?  b_isPaymentRecipientVisible =null;
    bool?  isPaymentSettingsVisible = null;
    bool?  isPaymentVisible =null;

    public bool IsPaymentRecipientVisible {
      get {
        if (!b_isPaymentRecipientVisible.HasValue) {
          // A missing special condition hides the recipient. The values 2 or 3 show it, and any
          // other value, such as 1, hides it.
          INamedValue specialConditionsValue = AgreeVM.BankProduct.SpecialConditions;

          if (specialConditionsValue == null) { b_isPaymentRecipientVisible = false; return false; }
          if ((decimal)specialConditionsValue.Value == 3 || (decimal)specialConditionsValue.Value == 2) { b_isPaymentRecipientVisible = true; return true; }
          b_isPaymentRecipientVisible = false; 
        }
        return b_isPaymentRecipientVisible.Value;
      }
      private set {
        b_isPaymentRecipientVisible = value;
        RaisePropertyChanged(() => IsPaymentRecipientVisible);
      }
    }
    public bool IsPaymentSettingsVisible { 
      get {
        if (!isPaymentSettingsVisible.HasValue) {
          // The settings section is hidden for 0 or 3 and shown for other values such as 1 or 2.
          // So with 3, the recipient is shown but the settings are hidden.
          INamedValue specialConditionsValue = AgreeVM.BankProduct.SpecialConditions;

          if (specialConditionsValue == null) { isPaymentSettingsVisible = false; return false; }
          if ((decimal)specialConditionsValue.Value == 0 || (decimal)specialConditionsValue.Value == 3) { isPaymentSettingsVisible = false; return false; }
          isPaymentSettingsVisible = true;
        }
        return isPaymentSettingsVisible.Value;
      }
      private set {
        isPaymentSettingsVisible  = value;

        RaisePropertyChanged(() => IsPaymentSettingsVisible);
      }
    }


    public virtual bool IsPaymentsVisible { 
      get {
        if (!isPaymentVisible.HasValue) {
          // The payments section is hidden only for 0 or a missing condition. For example, 1, 2
          // and 3 all show it.
          INamedValue specialConditionsValue = AgreeVM.BankProduct.SpecialConditions;

          if (specialConditionsValue == null) { isPaymentVisible = false; return false; }
          if ((decimal)specialConditionsValue.Value == 0) { isPaymentVisible = false; return false; }
          isPaymentVisible = true;
        }
        return isPaymentVisible.Value;
      }
    } 
    


    public RRetailPaymentTemplate PaymentTemplate {  get; set;}

    RStandardCollection directionFeeCollection;
    public RStandardCollection DirectionFeeCollection{
      get {
        if (directionFeeCollection == null) {
          // Fetched from the standard collection pool only on first access, then reused.
          directionFeeCollection = RStandardCollectionPull.GetStandardCollection( RStandardCollectionTypes.PaymentDirectionFee);
        }
        return directionFeeCollection;
      }
    }
    public virtual Visibility DirectionFeeIsVisible{  get { return Visibility.Collapsed; } }

    RStandardCollection directions;
    public RStandardCollection Directions {
      get {
        if (directions == null) {
          directions = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.NotResidentPaymentDirections, true);

          // A missing special condition counts as 0. With the value 1, the external payment
          // template's direction is set to the item with ID 1 (null if there is none), and the
          // list keeps only that item. Any other value drops ID 1 and all IDs of 10 or more. This
          // runs only on the first read, since the result is cached.
          if ((AgreeVM.BankProduct.SpecialConditions !=null ? Convert.ToDecimal(AgreeVM.BankProduct.SpecialConditions.Value) : 0) ==1) {
            ((IBasePaymentTemplate)((RLegalAgreeBase)AgreeVM).ExternalPaymentDetails).Direction = directions.FirstOrDefault(i => { return i.ID == 1; });
            directions = new RStandardCollection(directions.Where(i => { return i.ID == 1; }));
          } else {
            directions = new RStandardCollection(directions.Where(i => { return i.ID != 1 && i.ID<10; }));
          }
          
        }
        return directions;
      }
    }
    //---Блокировка основного окна операции дополнительной операцией.
    bool    externalDisableActivity = false;
    /// <summary>
    /// The setter also copies the value into IsLongAction, so clearing this flag also clears any
    /// long-action state.
    /// </summary>
    public  bool ExternalDisableActivity {  
      get {
        return externalDisableActivity; 
      }
      set {
        externalDisableActivity = value;
        RaisePropertyChanged(() => ExternalDisableActivity);
        IsLongAction = externalDisableActivity;
      } 
    }

    protected override void FindClient(object param) {
      try {
        // IsLongAction stays on while the lookup runs. The catch below clears it only if starting
        // the operation throws; otherwise the termination handler clears it.
        IsLongAction = true;
        LongActionText = "Выбор/Создание/Просмотр клиента по договору";

        RNamedNullableValueList valList = new RNamedNullableValueList();
        OperationEngineHelper.StartBankOperation(REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.AgreementClientLookup), valList, opActiviti_Terminated);
      }
      catch (Exception e) {
        IsLongAction = false;
        ShowErrors(e);
      }
    }
    protected override void opActiviti_Terminated(IActivity sender) {
      // Unsubscribes first, so this handler runs only once for a given operation.
      sender.Terminated -= opActiviti_Terminated;
      IBankOperationResult lRes = sender.Result.ResultObject as IBankOperationResult;
      // A result that is not a bank operation result, or whose value is zero, leaves OwnerID
      // unchanged. IsLongAction is cleared in every case.
      if (lRes != null && Convert.ToDecimal(lRes.Value) != 0) {
        AgreeVM.OwnerID = Convert.ToDecimal(lRes.Value);
      }
      IsLongAction = false;
    }

  }
  //LegalAgree_VM
}
