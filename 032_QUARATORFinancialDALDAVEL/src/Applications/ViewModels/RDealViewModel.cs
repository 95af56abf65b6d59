/*
 * Drives a form that creates, edits or views a deal tied to a client agreement, together with the
 * treasures (valuables) held in it. The constructor either builds a new deal or loads an existing
 * one by ID, and only then subscribes to the deal and its treasure entries. Treasures are added
 * through the write-only Treasure setter. They are removed through RemoveTreasure, which only
 * flags entries as Deleted; TreasureInDealCollection and the treasure selector parameters both
 * filter on that flag. Calculate saves the deal and runs the accounting sums in one provider
 * transaction, and it clears the quotation flag that OnValidate checks before the real save in
 * VirtOnSave. OnClose then deletes, releases or re-saves treasures depending on whether a save
 * happened and on the deal type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Accounting;
using QUARATOR.Business.Accounting.ScriptParameters;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Money;
using QUARATOR.Business.TypeManager;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Financial.DALDAVEL.Applications.Activities;
using WorkModeType = QUARATOR.Financial.DALDAVEL.Applications.Activities.WorkModeType;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Works inside the base class's confirm-and-save flow by overriding OnValidate, VirtOnSave,
    /// OnOkCommand, OnCanOkCommand and OnClose. Several members cast Activity straight to
    /// RDealActivity, so the activity passed in must be of that type.
    /// </summary>
    public class RDealViewModel : RBaseEditablePhaseViewModel
    {
        #region Команды

        /// <summary>
        /// Command backing fields, each filled on the first read of its public property; every
        /// later read returns the same RDelegateCommand instance.
        /// </summary>
        private ICommand objCloseSumsPopUpCommand;
        private ICommand objShowSumsPopUpCommand;
        private ICommand objCalculateCommand;
        private ICommand objGenerateNumberCommand;
        private ICommand objRemoveTreasure;

        #endregion

        #region ПОЛЯ

        /// <summary>
        /// Для определения был ли рассчитан договор после изменения котировки ценности
        /// </summary>
        private bool bIsQuotationChanged;
        /// <summary>
        /// Set only by VirtOnSave after Deal.Save returns. OnClose reads it to choose between
        /// cleaning up an unsaved deal and finishing a saved one.
        /// </summary>
        private bool bSaveButtonPressed;

        /// <summary>
        /// The deal being edited. The constructor assigns it once, and most members reach it
        /// through the Deal property.
        /// </summary>
        private RDeal objDeal;
        /// <summary>
        /// Loaded on the first read of DealClient from the agreement owner, then kept for the life
        /// of the view model.
        /// </summary>
        private RClient objDealClient;
        /// <summary>
        /// Loaded on the first read of DealAgree from Deal.Agree.ID, then kept for the life of the
        /// view model.
        /// </summary>
        private RPhysicAgree objDealAgree;
        private bool bEnabled;
        /// <summary>
        /// Null means not yet worked out. The getter derives the value from the activity's WorkMode
        /// on first read and then keeps it.
        /// </summary>
        private bool? bIsEditable;
        /// <summary>
        /// Null until IsNewDeal first reads the activity's WorkMode.
        /// </summary>
        private bool? bIsNewDeal;
        /// <summary>
        /// Null until IsNewOrEditDeal first reads the activity's WorkMode.
        /// </summary>
        private bool? bIsNewOrEditDeal;
        /// <summary>
        /// Parameters for the agreement selector. They are built once from the deal client and
        /// never rebuilt.
        /// </summary>
        private RNamedNullableValueListBase objAgreeSelectOperationParameterList;
        /// <summary>
        /// Parameters for the treasure selector. objDeal_PropertyChanged resets this to null when
        /// TypicalTreasure changes, so the next read rebuilds the static part.
        /// </summary>
        private RNamedNullableValueListBase objTreasureSelectOperationParameterList;
        /// <summary>
        /// Typical treasures for the agreement currency, loaded once. The constructor uses the
        /// first one as the default for a new deal.
        /// </summary>
        private RTypicalTreasureCollection objTreasureTypes;
        /// <summary>
        /// Bound to the rows selected in the view. RemoveTreasure_Click enumerates it as
        /// RTreasureInDeal items.
        /// </summary>
        private IList objSelectedTreasures;
        /// <summary>
        /// Accounting sums produced by Calculate. The sums pop-up command is enabled only while
        /// this holds at least one item.
        /// </summary>
        private RCalcSumCollection objSums;
        private bool bIsNeedShowSums;

        /// <summary>
        /// Cached result of casting the base Activity to RDealActivity; it stays null if the cast
        /// fails.
        /// </summary>
        RDealActivity objCurrentActivity;

        /// <summary>
        /// Список ценностей помеченных на удаление (необходим для приватных металлов)
        /// </summary>
        private IList<IObject> objMarkedToKillTreasures;

        #endregion

        /// <summary>
        /// Every member reached from here reads Deal, so objDeal must be set before TreasureTypes
        /// or the Treasure setter run. In New mode the deal is built from the activity's type ID;
        /// in any other mode it is loaded by DealID.
        /// </summary>
        public RDealViewModel(IActivity activity)
            : base(activity)
        {
            //Показ вопроса "Сохранить форму?"
            UseStandardUserConfirmFramework = true;
            //Показ вопроса "Подтвердите запись"
            ConfirmQuestionOnOk = true;

            // New mode builds the deal in memory only; nothing is stored until Calculate or the
            // save runs.
            if (CurrentActivity.WorkMode == WorkModeType.New)
            {
                // The factory object for DealTypeID must be an RDeal. The as cast yields null
                // otherwise, and the next line then throws.
                objDeal = (RBusinessObjectFactory.Current.CreateObject(CurrentActivity.DealTypeID) as RDeal);
                objDeal.New = true;

                // A null or non-positive agreement ID leaves Agree unset. Note that TreasureTypes
                // reads Deal.Agree further down.
                if (CurrentActivity.DealAgreeID != null)
                {
                    if (CurrentActivity.DealAgreeID > 0)
                        objDeal.Agree = (RBusinessObjectFactory.Current.GetObject(CurrentActivity.DealAgreeID, typeof(RBaseAgree)) as RBaseAgree);
                }

                // Same rule for the funding source agreement: only a positive ID is looked up.
                if (CurrentActivity.DealSourceAgreeID != null)
                {
                    if (CurrentActivity.DealSourceAgreeID > 0)
                        objDeal.FundingSourceAgree = (RBusinessObjectFactory.Current.GetObject(CurrentActivity.DealSourceAgreeID, typeof(RBaseAgree)) as RBaseAgree);
                }

                // The sum and the VAT get two separate RSum instances, both zero in resident
                // currency, so TotalSum starts at 0.
                RSum objSum = new RSum();
                objSum.Amount = 0;
                objSum.Currency = QUARATOR.Business.Money.RCurrency.ResidentCurrency;
                objDeal.Sum = objSum;

                objSum = new RSum();
                objSum.Amount = 0;
                objSum.Currency = QUARATOR.Business.Money.RCurrency.ResidentCurrency;
                objDeal.ValueAddedTaxSum = objSum;

                //Действия для ФО
                if (objDeal.TypeID != (long)DealType.FinGarbageAccept)
                    objDeal.TreasureResidence = TreasureResidenceFlag.Yes;
                else
                    objDeal.TreasureResidence = TreasureResidenceFlag.No;

                //Типовая ценность, по умолчанию выставляется первая найденная, чаще всего нужно выбрать другую
                if (TreasureTypes.Count > 0)
                    objDeal.TypicalTreasure = TreasureTypes[0];
                else
                {
                    // The error is recorded and the activity terminated, but construction still
                    // runs on to number generation and the subscriptions below.
                    ScriptState.AddError("TEXT", "Не удалось определить типовую ценность по валюте договора");
                    Activity.Terminate();
                }
                // Numbering is based on the operation day date, the same call GenerateNumber_Click
                // makes.
                objDeal.GenerateNumber(ScriptState.ODDT);

                // Each assignment to the write-only Treasure setter adds one bar as a deal entry.
                // The handlers are not attached yet, so these additions raise none of this class's
                // handlers.
                foreach (RBarOfPreciousMetal Treasure in CurrentActivity.BarOfPreciousMetalCollection)
                    this.Treasure = Treasure;
            }
            else
            {
                // Edit and view modes need DealID; Nullable.Value throws if it is null.
                objDeal = (RBusinessObjectFactory.Current.GetObject(CurrentActivity.DealID.Value, CurrentActivity.DealTypeID) as RDeal);
                objDeal.Load();
            }

            // Enabled raises PropertyChanged, so the view sees the form as active once the deal
            // exists.
            Enabled = true;
            // Subscriptions are made after construction is complete, so adding the entries in the
            // constructor does not trigger the quotation-change handler; later edits of them do.
            objDeal.PropertyChanged += objDeal_PropertyChanged;
            // CollectionChanged keeps quotation tracking on entries added or removed later. The
            // loop below covers entries that are already there.
            objDeal.TreasureInDealCollection.CollectionChanged += TreasureInDealCollection_CollectionChanged;
            // Entries loaded with an existing deal, or added by the bar loop above, are subscribed
            // here, so a later manual quotation change on them sets IsQuotationChanged.
            foreach (RTreasureInDeal objEntry in objDeal.TreasureInDealCollection)
                objEntry.PropertyChanged += TreasureInDeal_PropertyChanged;
        }

        #region ОБРАБОТА ЗАКРЫТИЯ ФОРМЫ

        /// <summary>
        /// Two exits: closing without a successful save, and closing after VirtOnSave has run.
        /// </summary>
        protected override void OnClose()
        {
            // Without a save, a new deal with a physical person (PhysDeal) has created treasure
            // entries that must not outlive the form, so they are deleted here.
            if (!this.SaveButtonPressed)
            {
                //Удаление инертных ценностей при выходе
                if (Deal.TypeID == (int)QUARATOR.Financial.DALDAVEL.Applications.Activities.DealType.PhysDeal && IsNewDeal
                    && Deal.TreasureInDealCollection != null && Deal.TreasureInDealCollection.Count() > 0)
                {
                    // A pooled provider is locked for the whole batch and released by the using
                    // block when it ends.
                    using (IRSaveProvider objProvider = REnvironment.Current.SaveProviderPool.GetProvider())
                    lock (objProvider)
                    {
                        try
                        {
                            // All deletions share one transaction. Any RGeneralException rolls
                            // back the whole batch, and no entry is deleted.
                            objProvider.BeginTransaction(this.ScriptState);

                            //Удаление ценностей в сделке
                            foreach (RTreasureInDeal objEntry in Deal.TreasureInDealCollection)
                            {
                                // The raw collection is walked, so entries flagged Deleted are
                                // removed too. Each treasure is deleted before its linking entry.
                                if (objEntry.Treasure != null)
                                    objEntry.Treasure.Delete(objProvider);
                                objEntry.Delete(objProvider);
                            }

                            objProvider.Commit();
                        }
                        catch (RGeneralException ex)
                        {
                            if (objProvider.IsTransactionActive)
                                objProvider.Rollback();

                            // Errors are shown, but the form still closes.
                            ShowErrors(ex.ErrorCollection);
                        }
                    }
                }

                ((ICollection<IError>)ScriptState.ErrorCollection).Clear();
                // Errors were cleared just above, so for a new deal USER_CANCEL is the only error
                // left to tell the caller that creation was cancelled.
                if (IsNewDeal)
                    ScriptState.AddError("USER_CANCEL", "");
            }
            else
            {
                // After a save, a new deal hands its stored ID back to the activity. An ID of 0 or
                // less means no stored deal, and the activity is left untouched.
                RDealActivity objActivity = (RDealActivity)Activity;
                if (objActivity.WorkMode == WorkModeType.New && Deal != null && Deal.ID > 0)
                    objActivity.NewDealID = Deal.ID;

                // For PhysDeal, bars that RemoveTreasure collected in objMarkedToKillTreasures are
                // processed only now, after the save succeeded.
                if (Deal.TypeID == (long)QUARATOR.Financial.DALDAVEL.Applications.Activities.DealType.PhysDeal)
                    DeleteTreasures(objMarkedToKillTreasures);
            }

            // The base close runs before the handlers are detached, so the deal is still watched
            // while it runs.
            base.OnClose();

            // Detaches the deal-level handlers. Entry-level quotation handlers stay attached to
            // their entries.
            Deal.PropertyChanged -= objDeal_PropertyChanged;
            Deal.TreasureInDealCollection.CollectionChanged -= TreasureInDealCollection_CollectionChanged;
        }

        #endregion

        #region КОМАНДЫ

        #region РАСХОДЫ

        /// <summary>
        /// Closing the pop-up only clears IsNeedShowSums; it has no CanExecute condition.
        /// </summary>
        public ICommand CloseSumsPopUpCommand { get { if (this.objCloseSumsPopUpCommand == null) this.objCloseSumsPopUpCommand = (ICommand)new RDelegateCommand(new Action(CloseSumsPopUp_Click)); return this.objCloseSumsPopUpCommand; } }

        /// <summary>
        /// Opening the pop-up is allowed only once CalcSums is non-empty, which means after a
        /// Calculate run.
        /// </summary>
        public ICommand ShowSumsPopUpCommand { get { if (this.objShowSumsPopUpCommand == null) this.objShowSumsPopUpCommand = (ICommand)new RDelegateCommand(new Action(ShowSumsPopUpCommand_Click), new Func<bool>(ShowSumsPopUp_CanClick)); return this.objShowSumsPopUpCommand; } }

        #endregion

        /// <summary>
        /// Рассчитать
        /// </summary>
        public ICommand CalculateCommand { get { if (this.objCalculateCommand == null) this.objCalculateCommand = (ICommand)new RDelegateCommand(new Action(Calculate_Click), new Func<bool>(Calculate_CanClick)); return this.objCalculateCommand; } }

        /// <summary>
        /// Сгенерировать номер сделки
        /// </summary>
        public ICommand GenerateNumberCommand { get { if (this.objGenerateNumberCommand == null) this.objGenerateNumberCommand = (ICommand)new RDelegateCommand(new Action(GenerateNumber_Click), new Func<bool>(GenerateNumber_CanClick)); return this.objGenerateNumberCommand; } }

        /// <summary>
        /// Удалить ценности из сделки
        /// </summary>
        public ICommand RemoveTreasure { get { if (this.objRemoveTreasure == null) this.objRemoveTreasure = (ICommand)new RDelegateCommand(new Action(RemoveTreasure_Click)); return this.objRemoveTreasure; } }

        #endregion

        #region СВОЙСТВА

        /// <summary>
        /// Set by TreasureInDeal_PropertyChanged when an entry's Quotation changes and cleared only
        /// by a Calculate run without errors. While it is true, OnValidate adds an error that stops
        /// the save.
        /// </summary>
        private bool IsQuotationChanged
        {
            get { return bIsQuotationChanged; }
            set { bIsQuotationChanged = value; }
        }

        /// <summary>
        /// Была ли оболочка закрыта с помошью успешного сохранения
        /// </summary>
        private bool SaveButtonPressed
        {
            // Read only by OnClose.
            get { return bSaveButtonPressed; }
            set { bSaveButtonPressed = value; }
        }

        #region БИЗНЕС ОБЪЕКТЫ

        /// <summary>
        /// Сделка
        /// </summary>
        public RDeal Deal
        {
            // The private setter also raises TreasureInDealCollection, because that list is
            // derived from the deal's entries.
            get { return objDeal; }
            private set
            {
                objDeal = value;

                RaisePropertyChanged("Deal");

                //Для вывода ценностей в сделке
                RaisePropertyChanged("TreasureInDealCollection");
            }
        }

        /// <summary>
        /// Валюты для котировки
        /// </summary>
        public QUARATOR.Business.Money.RCurrencyCollection Currencies
        {
            // Returns the shared servicing currency collection, not a copy made for this form.
            get { return QUARATOR.Business.Money.RCurrencyCollection.CurrencyServicingCollection; }
        }

        /// <summary>
        /// Вид определения ценности
        /// </summary>
        public IDictionary<TreasureResidenceFlag, string> TreasureResidenceList
        {
            // Builds the enum-to-text dictionary again on every read.
            get { return EnumUtility.GetDictionary<TreasureResidenceFlag>(); }
        }

        /// <summary>
        /// Клиент по сделке
        /// </summary>
        public RClient DealClient
        {
            get
            {
                // Null if the agreement owner is not an RClient. The agreement and treasure
                // parameter lists then fail when they read DealClient.ID.
                if (objDealClient == null)
                    objDealClient = DealAgree.Owner as RClient;

                return objDealClient;
            }
        }

        /// <summary>
        /// Договор по сделке
        /// </summary>
        public RPhysicAgree DealAgree
        {
            get
            {
                // Reloads Deal.Agree by ID as an RPhysicAgree and needs Deal.Agree to be set. The
                // result is null if the agreement is not of that type.
                if (objDealAgree == null)
                    objDealAgree = RBusinessObjectFactory.Current.GetObject(Deal.Agree.ID, typeof(RPhysicAgree)) as RPhysicAgree;

                return objDealAgree;

            }
        }

        #endregion

        #region УПРАВЛЕНИЕ

        public bool Enabled
        {
            get { return bEnabled; }
            set
            {
                bEnabled = value;
                RaisePropertyChanged("Enabled");
            }
        }

        /// <summary>
        /// Возможность редактировать сделку
        /// </summary>
        public bool IsEditable
        {
            get
            {
                // Cached on first read, so WorkMode is taken to stay fixed for the life of the
                // view model. Only View mode is read-only.
                if (bIsEditable == null)
                {
                    RDealActivity objActivity = (RDealActivity)Activity;

                    if (objActivity.WorkMode == WorkModeType.View)
                        bIsEditable = false;
                    else
                        bIsEditable = true;
                }

                return bIsEditable.Value;
            }
        }

        /// <summary>
        /// Сделка новая
        /// </summary>
        public bool IsNewDeal
        {
            get
            {
                // New mode only. OnClose uses this to decide on deleting entries and on adding
                // USER_CANCEL.
                if (!bIsNewDeal.HasValue)
                {
                    RDealActivity objActivity = (RDealActivity)Activity;

                    if (objActivity.WorkMode == WorkModeType.New)
                        bIsNewDeal = true;
                    else
                        bIsNewDeal = false;
                }

                return bIsNewDeal.Value;
            }
        }

        /// <summary>
        /// Сделка новая или редактируемая
        /// </summary>
        public bool IsNewOrEditDeal
        {
            get
            {
                // True for every mode except View. This single value enables OK, Calculate and
                // GenerateNumber.
                if (!bIsNewOrEditDeal.HasValue)
                {
                    RDealActivity objActivity = (RDealActivity)Activity;

                    if (objActivity.WorkMode != WorkModeType.View)
                        bIsNewOrEditDeal = true;
                    else
                        bIsNewOrEditDeal = false;
                }

                return bIsNewOrEditDeal.Value;
            }
        }
        #endregion

        #region ОПЕРАЦИИ

        /// <summary>
        /// Получить источник средств(договор)
        /// </summary>
        public ITypicalOperation FundingSourceAgreeSelector
        {
            // Fetched from RTypicalOperation on every read; nothing is cached here.
            get { return RTypicalOperation.GetOperation((long)FinancialOperation.SelectFundingSourceAgree); }
        }

        /// <summary>
        /// Выбор ценности
        /// </summary>
        public ITypicalOperation TreasureSelector
        {
            // The selector depends on the deal type, so objDeal_PropertyChanged raises
            // TreasureSelector whenever TypicalTreasure changes.
            get
            {
                //Выбрать драг метал если сделка с ФЛ
                if (Deal.TypeID == (long)DealType.PhysDeal)
                    return RTypicalOperation.GetOperation((long)FinancialOperation.SelectBarOfPreciousMetalFromDeal);
                else
                    return RTypicalOperation.GetOperation((long)FinancialOperation.SelectTreasureOnDeal);
            }
        }

        #endregion

        /// <summary>
        /// Добавить ценность
        /// </summary>
        public RObject Treasure
        {
            // Each assignment adds one treasure to the deal, and the constructor uses it to add the
            // bars passed in by the activity. Nothing is kept: the view's selector reads null.
            get { return null; }
            // The value passed in is used only for its ID. The object is always fetched again
            // through the factory with the type ID taken from the typical treasure.
            set
            {
                // Built up front; in the non-PhysDeal branch it is dropped when the treasure is
                // already in the deal.
                RTreasureInDeal objTreasureInDeal = new RTreasureInDeal();

                IList<IObject> objBlockingObject = new List<IObject>();

                int nTreasureTypeID;
                // The typical treasure's category StringID must parse as an integer type ID, for
                // example "12" becomes 12. If it does not parse, the assignment quietly adds
                // nothing.
                if (int.TryParse(Deal.TypicalTreasure.Category.StringID, out nTreasureTypeID))
                {
                    //Для ФЛ используется только драг металлы
                    if (Deal.TypeID != (long)DealType.PhysDeal)
                    {
                        // For every type except PhysDeal the treasure is fetched but not loaded,
                        // and the entry is checked against existing ones before it is added.
                        objTreasureInDeal.Treasure = RBusinessObjectFactory.Current.GetObject(value.ID, nTreasureTypeID) as RObject;
                        objTreasureInDeal.Deal = Deal;

                        //Если ценность была помещена на удаление, то повторной вкладки не требуется, достаточно очистить статус у существующей ценности
                        RTreasureInDeal objTreasureToDelete = Deal.TreasureInDealCollection.FindByTreasure(objTreasureInDeal.Treasure);
                        // A treasure removed earlier in this session and then picked again only
                        // has its Deleted flag cleared, so no second entry is created for it.
                        if (objTreasureToDelete != null)
                            objTreasureToDelete.Deleted = false;
                        else
                        {
                            objTreasureInDeal.New = true;
                            Deal.TreasureInDealCollection.Add(objTreasureInDeal);
                        }

                        // The treasure is blocked at once in its own committed transaction, both
                        // for a new entry and for a restored one.
                        objBlockingObject.Add(objTreasureInDeal.Treasure);
                        BlockUnblockTreasures(objBlockingObject, false);

                        // The visible list filters on Deleted, so it is raised even when nothing
                        // was added, only restored.
                        RaisePropertyChanged("TreasureInDealCollection");

                        // Raised because the exclusion list of Deleted treasure IDs has changed.
                        RaisePropertyChanged(() => TreasureSelectOperationParameterList);
                    }
                    else
                    {
                        // The PhysDeal path loads the treasure, puts a bar into state Pick and
                        // adds it without checking for duplicates or blocking it.
                        RBusinessObject objTreasure = RBusinessObjectFactory.Current.GetObject(value.ID, nTreasureTypeID) as RBusinessObject;
                        objTreasure.Load();

                        RBarOfPreciousMetal objBarOfPreciousMetal = objTreasure as RBarOfPreciousMetal;
                        if (objBarOfPreciousMetal != null)
                            objBarOfPreciousMetal.SetState(BarOfPreciousMetalStates.Pick);
                            
                        objTreasureInDeal.Treasure = objTreasure;
                        objTreasureInDeal.Deal = Deal;
                        objTreasureInDeal.New = true;

                        Deal.TreasureInDealCollection.Add(objTreasureInDeal);

                        // Only the visible list is refreshed. The PhysDeal parameter list has no
                        // exclusion entry that could have changed.
                        RaisePropertyChanged(() => TreasureInDealCollection);
                    }
                }
            }
        }
        
        /// <summary>
        /// Список параметров для выбора договора
        /// </summary>
        public RNamedNullableValueListBase AgreeSelectOperationParameterList
        {
            get
            {
                // Built once from DealClient.ID, with the agreement currency fixed to the Ruble
                // code.
                if (objAgreeSelectOperationParameterList == null)
                {
                    objAgreeSelectOperationParameterList = new RNamedNullableValueList();

                    RNamedNullableValue objParameter = new RNamedNullableValue("PersonID", new NumberWrapper(DealClient.ID));
                    objAgreeSelectOperationParameterList.Add(objParameter);

                    objParameter = new RNamedNullableValue("AgreeCurrency", new NumberWrapper((int)QUARATOR.Business.Accounting.Currency.Ruble));
                    objAgreeSelectOperationParameterList.Add(objParameter);

                    //Чтобы значения не было перезаписано с тем что выбирается в ТО
                    objParameter = new RNamedNullableValue("НеМенятьУстановленныеПараметры", new NumberWrapper(1.0m));
                    objAgreeSelectOperationParameterList.Add(objParameter);
                }

                return objAgreeSelectOperationParameterList;
            }
        }

        /// <summary>
        /// Список параметров для выбора ценности
        /// </summary>
        public RNamedNullableValueListBase TreasureSelectOperationParameterList
        {
            get
            {
                // Stays null when no entry is flagged Deleted, and the exclusion parameter then
                // carries null.
                string sTreasuresToDelete = null;
                RNamedNullableValue objParameter;

                //Для всех кроме финансового лома
                if (Deal.TypeID != (long)DealType.PhysDeal)
                {
                    // The static filters are built once and reused until a TypicalTreasure change
                    // resets the field.
                    if (objTreasureSelectOperationParameterList == null)
                    {
                        // Buying deals look for treasures on stock that are owned by the user's
                        // depository department type. Every other non-PhysDeal type looks for
                        // treasures in storage owned by the deal client.
                        if(Deal.TypeID == (int)DealType.BuyingDeal)
                        {
                            objTreasureSelectOperationParameterList = new RNamedNullableValueList();

                            //Для сделок покупки ценности не проверяются на удаление
                            objParameter = new RNamedNullableValue("Состояние", new NumberWrapper((int)TreasureState.OnStock));
                            objTreasureSelectOperationParameterList.Add(objParameter);

                            objParameter = new RNamedNullableValue("ТипВладельца", new NumberWrapper(ScriptState.User.DepositoryDepartment.TypeID));
                            objTreasureSelectOperationParameterList.Add(objParameter);
                        }
                        else
                        {
                            objTreasureSelectOperationParameterList = new RNamedNullableValueList();

                            //Для сделок сюда можно вносить только те ценности которые помещены на хранение
                            objParameter = new RNamedNullableValue("Состояние", new NumberWrapper((int)TreasureState.OnStorage));
                            objTreasureSelectOperationParameterList.Add(objParameter);

                            //Владельцем ценности может быть только клиент по договору
                            objParameter = new RNamedNullableValue("Клиент", new NumberWrapper(DealClient.ID));
                            objTreasureSelectOperationParameterList.Add(objParameter);
                        }

                        //Фильтрация ценностей на удаление
                        if (Deal.TypicalTreasure != null)
                        { 
                            //Параметры для приватных металлов
                            int nTreasureTypeID;
                            // The category ID is added only if it parses as an integer, the same
                            // rule the Treasure setter uses.
                            if (int.TryParse(Deal.TypicalTreasure.Category.StringID, out nTreasureTypeID))
                            {
                                objParameter = new RNamedNullableValue("ТипСлитка", new NumberWrapper(nTreasureTypeID));
                                objTreasureSelectOperationParameterList.Add(objParameter);
                            }

                            //Параметры для стандантной валюты ценности
                            if (Deal.TypicalTreasure.Material != null)
                                objParameter = new RNamedNullableValue("Материал", new NumberWrapper(Deal.TypicalTreasure.Material.ID));
                        }
                        objTreasureSelectOperationParameterList.Add(objParameter);


                        //Параметр операции(чтобы фильтрация была не только для старых операций, но и динамических)
                        objParameter = new RNamedNullableValue("Операция", new NumberWrapper(ScriptState.OPID));
                        objTreasureSelectOperationParameterList.Add(objParameter);

                        //Чтобы при вызове стандатной ТО не затерло установленные параметрами операции
                        objParameter = new RNamedNullableValue("НеМенятьУстановленныеПараметры", new NumberWrapper(1.0m));
                        objTreasureSelectOperationParameterList.Add(objParameter);
                    }

                    //Если ценность была удалена(теоретически до закрытия операции она могла быть выбрана снова)
                    //то сюда добавляется Id ценности, чтобы она снова выбралась
                    foreach (RTreasureInDeal objEntry in Deal.TreasureInDealCollection)
                    {
                        // Collects the IDs of entries flagged Deleted as a comma-separated string;
                        // entries for treasures 15 and 27 give "15,27". This part is rebuilt on
                        // every read because the flags change.
                        if (objEntry.Deleted)
                        {
                            if (string.IsNullOrEmpty(sTreasuresToDelete))
                                sTreasuresToDelete = objEntry.Treasure.ID.ToString();
                            else
                                sTreasuresToDelete += "," + objEntry.Treasure.ID;
                        }
                    }

                    // Looked up by name so the list keeps exactly one exclusion entry, replaced on
                    // every read instead of being added again.
                    objParameter = objTreasureSelectOperationParameterList["КромеСлитков"] as RNamedNullableValue;
                    //Убираем существующие ценности из списка
                    if (objParameter == null)
                    {
                        objParameter = new RNamedNullableValue("КромеСлитков", new StringWrapper(sTreasuresToDelete));
                        objTreasureSelectOperationParameterList.Add(objParameter);
                    }
                    else
                    {
                        objParameter = new RNamedNullableValue("КромеСлитков", new StringWrapper(sTreasuresToDelete));
                        objTreasureSelectOperationParameterList["КромеСлитков"] = objParameter;
                    }
                }
                else
                {
                    // The PhysDeal list is built once, with no exclusion entry. It filters by
                    // object type, material, the NotOnStock state and the deal client as owner.
                    if (objTreasureSelectOperationParameterList == null)
                    {
                        objTreasureSelectOperationParameterList = new RNamedNullableValueList();

                        int nTreasureTypeID;
                        if (int.TryParse(Deal.TypicalTreasure.Category.StringID, out nTreasureTypeID))
                        {
                            objParameter = new RNamedNullableValue("ТипОбъекта", new NumberWrapper(nTreasureTypeID));
                            objTreasureSelectOperationParameterList.Add(objParameter);
                        }

                        // This reads Material.ID directly, so the typical treasure of a PhysDeal
                        // must have a material.
                        objParameter = new RNamedNullableValue("ИДМатериала", new NumberWrapper(Deal.TypicalTreasure.Material.ID));
                        objTreasureSelectOperationParameterList.Add(objParameter);

                        objParameter = new RNamedNullableValue("Состояние", new NumberWrapper((int)TreasureState.NotOnStock));
                        objTreasureSelectOperationParameterList.Add(objParameter);

                        objParameter = new RNamedNullableValue("ИдТипаВладельца", new NumberWrapper(DealClient.TypeID));
                        objTreasureSelectOperationParameterList.Add(objParameter);

                        objParameter = new RNamedNullableValue("ИдВладельца", new NumberWrapper(DealClient.ID));
                        objTreasureSelectOperationParameterList.Add(objParameter);
                    }
                }
                // Returns the same cached instance each time, changed in place by the exclusion
                // update above.
                return objTreasureSelectOperationParameterList;
            }
        }

        /// <summary>
        /// Типовые ценности для выбора. Отфильтрованы по типу, совпадающему с типом сделки
        /// </summary>
        public RTypicalTreasureCollection TreasureTypes
        {
            get
            {
                // Filtered by the agreement currency, so Deal.Agree must be set before the first
                // read.
                if (objTreasureTypes == null)
                    objTreasureTypes = RTypicalTreasure.GetByCurrency(Deal.Agree.AgreeCurrency);

                return objTreasureTypes;
            }
        }

        /// <summary>
        /// Выбранные ценности в поле для проведения(используется при удалении ценностей из сделки)
        /// </summary>
        public IList SelectedTreasures
        {
            get
            {
                // An empty RTreasureInDeal list stands in until the view binds a selection.
                if (objSelectedTreasures == null)
                    objSelectedTreasures = new List<RTreasureInDeal>();
                 
                return objSelectedTreasures;
            }
            set
            {
                objSelectedTreasures = value;
                RaisePropertyChanged("SelectedTreasures");
            }
        }

        /// <summary>
        /// Только не удаленные бизнес-объекты
        /// </summary>
        public RTreasureInDealCollection TreasureInDealCollection
        {
            get
            {
                // Each read builds a new collection from the entries not flagged Deleted. The view
                // sees a change only when TreasureInDealCollection is raised again.
                var objActiveEntries = from entry in Deal.TreasureInDealCollection
                                       where entry.Deleted == false
                                       select entry;

                RTreasureInDealCollection objResultCollection = new RTreasureInDealCollection(objActiveEntries);

                return objResultCollection;
            }
        }

        /// <summary>
        /// Общая сумма договора с НДС
        /// </summary>
        public decimal TotalSum
        {
            get 
            {
                // Both amounts must be non-null, because Value throws otherwise. A sum of 1000 and
                // VAT of 200 give 1200.
                decimal? objSumValue = Deal.Sum.Amount;
                return objSumValue.Value + Deal.ValueAddedTaxSum.Amount.Value; 
            }
        }

        public bool IsTreasureResidenceEnabled
        {
            get
            {
                // The treasure residence can be chosen only while creating a buying deal.
                if (IsNewDeal && Deal.TypeID == (long)DealType.BuyingDeal)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Необходимо показывать поле со ссылкой на счет, с которого планируется списание денежной суммы
        /// Показывается только для покупки
        /// </summary>
        public bool IsSourceAgreeVisible
        {
            get
            {
                // Only buying deals show the source agreement field.
                if (Deal.TypeID == (long)DealType.BuyingDeal)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Наименование поля с договором для списания.
        /// Для покупки и сделки с ФЛ пишется источник средств, по остальным видам сделок получатель средств
        /// </summary>
        public string SourceAgreeCaption
        {
            get
            {
                // Buying and PhysDeal deals name the agreement field as the funding source; all
                // other types name it as the recipient.
                if (Deal.TypeID == (long)DealType.BuyingDeal || Deal.TypeID == (long)DealType.PhysDeal)
                    return "Договор, источник средств";
                else
                    return "Договор, получатель средств";
            }
        }

        /// <summary>
        /// Расходы
        /// </summary>
        public RCalcSumCollection CalcSums
        {
            get
            {
                // Never returns null, so ShowSumsPopUp_CanClick can count it before any
                // calculation.
                if (objSums == null)
                    objSums = new RCalcSumCollection();

                return objSums;
            }
            private set
            {
                objSums = value;

                // Raised so the pop-up list refreshes after each MakeAccountingSums result.
                RaisePropertyChanged(() => this.CalcSums);
            }
        }

        /// <summary>
        /// Необходимо или нет было показать расходы
        /// </summary>
        public bool IsNeedShowSums
        {
            // Bound to the visibility of the sums pop-up and toggled by the two sums commands.
            get { return bIsNeedShowSums; }
            set
            {
                bIsNeedShowSums = value;
                RaisePropertyChanged(() => this.IsNeedShowSums);
            }
        }

        RDealActivity CurrentActivity
        {
            get
            {
                // Retried on every read while the cast gives null.
                if (objCurrentActivity == null)
                    objCurrentActivity = base.Activity as RDealActivity;

                return objCurrentActivity;
            }
        }

        #endregion

        #region Events

        #region Расходы

        void ShowSumsPopUpCommand_Click()
        {
            this.IsNeedShowSums = true;
        }

        void CloseSumsPopUp_Click()
        {
            this.IsNeedShowSums = false;
        }

        #endregion

        #region УПРАВЛЕНИЕ

        /// <summary>
        /// Для контроля котировок
        /// </summary>
        void TreasureInDealCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Keeps the quotation subscription in step with membership: added entries are
            // subscribed and removed ones detached, such as those Calculate removes.
            if (e.NewItems != null)
                foreach (RTreasureInDeal objEntry in e.NewItems)
                    objEntry.PropertyChanged += TreasureInDeal_PropertyChanged;

            if (e.OldItems != null)
                foreach (RTreasureInDeal objEntry in e.OldItems)
                    objEntry.PropertyChanged -= TreasureInDeal_PropertyChanged;
        }

        /// <summary>
        /// Для контроля котировок(При ручном изменении необходим перерасчет сделки)
        /// </summary>
        void TreasureInDeal_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a Quotation change counts; other property changes on an entry do not ask for a
            // recalculation.
            if (e.PropertyName == "Quotation")
                IsQuotationChanged = true;
        }
        #endregion

        /// <summary>
        /// Добавить ошибку в случае если требуется перерасчет сделки
        /// </summary>
        protected override void OnValidate()
        {
            // The error is added before base validation runs, so a changed quotation blocks the
            // save until Calculate succeeds.
            if (IsQuotationChanged)
                ScriptState.AddError("TEXT", "Котировка ценности была изменена. Рассчитайте сделку перед сохранением");

            base.OnValidate();
        }

        #region Реализация базового сохранения

        /// <summary>
        /// Sets the same dates as Calculate, so the stored deal matches what was calculated.
        /// </summary>
        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            objDeal.PlannedDateOfExecution = ScriptState.OPDT;
            objDeal.DateOfExecution = ScriptState.ODDT;
            Deal.Save(provider);

            // Reached only if Save returned without throwing. OnClose then takes the saved branch.
            SaveButtonPressed = true;
        }

        protected override void OnOkCommand(object param)
        {
            // The confirm title is set just before the base OK handling shows the question.
            QuestionTitleOnOk = "Сохранить сделку?";
            base.OnOkCommand(param);
        }

        #region УПРАВЛЕНИЕ

        protected override bool OnCanOkCommand()
        {
            // Only view mode disables OK.
            if (this.IsNewOrEditDeal)
                return true;
            return false;
        }

        #endregion
        #endregion

        #region КОМАНДЫ

        /// <summary>
        /// При расчете сделки, связанные ценности передаются на пересчет. При расчете сделки без внесения изменений
        /// это определяется системой и пересчет выполняется только для договора
        /// </summary>
        void Calculate_Click()
        {
            // Saves the deal and computes accounting sums in one transaction. A new deal always
            // ends in rollback, an edited one is committed.
            RDealActivity objCurrentActivity = (RDealActivity)Activity;
            bool bSumsRunErrorExist = false;
            bool bResult = false;

            using (IRSaveProvider objProvider = REnvironment.Current.SaveProviderPool.GetProvider())
            lock (objProvider)
            {
                try
                {
                    // Deal.Save, both sums runs, LoadAll and the removal of Deleted entries all
                    // share this transaction.
                    objProvider.BeginTransaction(this.ScriptState);

                    objDeal.PlannedDateOfExecution = ScriptState.OPDT;
                    objDeal.DateOfExecution = ScriptState.ODDT;
                    // The deal is saved first so the accounting run sees the current data, and a
                    // new deal has an ID to pass to it.
                    Deal.Save(objProvider);

                    //Расчет сделки должен быть только у операций создания и редактирования
                    if (this.CurrentActivity.CurrentOperationDocument != null)
                    {
                        try
                        {
                            // A new deal passes its ID and type explicitly. An edited deal is left
                            // for MakeAccountingSums to resolve from the operation document.
                            if (objCurrentActivity.WorkMode == WorkModeType.New)
                            {
                                CalcSums = RAccountingProcess.MakeAccountingSums(objProvider,
                                                                           this.CurrentActivity.CurrentOperationDocument,
                                                                            false, Deal.ID, Deal.TypeID);
                            }
                            else
                            {
                                CalcSums = RAccountingProcess.MakeAccountingSums(objProvider,
                                                                            this.CurrentActivity.CurrentOperationDocument,
                                                                            false);
                            }
                        }
                        catch (RGeneralException ex)
                        {
                            //Уже может быть открыта транзакция на уровне выше
                            if (objProvider.IsTransactionActive && !ex.ErrorCollection.ContainsOnlyWarnings)
                                objProvider.Rollback();

                            //Показ ошибок со 100 номерами(выполнение скриптов разрешено)
                            bResult = ShowErrors(ex.ErrorCollection);
                            bSumsRunErrorExist = true;
                        }

                        // A second run, with the flag set to true, happens only when ShowErrors
                        // returned true for the first run's errors. Success of that second run
                        // clears the error flag.
                        if (bResult)
                        {
                            if (objCurrentActivity.WorkMode == WorkModeType.New)
                            {
                                CalcSums = RAccountingProcess.MakeAccountingSums(objProvider,
                                                                              this.CurrentActivity.CurrentOperationDocument,
                                                                               true, Deal.ID, Deal.TypeID);
                            }
                            else
                            {
                                CalcSums = RAccountingProcess.MakeAccountingSums(objProvider,
                                                                               this.CurrentActivity.CurrentOperationDocument,
                                                                               true);
                            }
                            bSumsRunErrorExist = false;
                        }
                         else if (bSumsRunErrorExist && objProvider.IsTransactionActive)
                            objProvider.Rollback();
                        
                    }   

                    // Skipped when the sums run failed. IsQuotationChanged then stays set, and the
                    // save remains blocked.
                    if (!bSumsRunErrorExist)
                    {
                        // Reloads the deal inside the transaction, so the view shows the
                        // recalculated values even when the transaction is rolled back just after.
                        Deal.LoadAll();
                        IsQuotationChanged = false;

                        // For a new deal the whole transaction, including the Save above, is
                        // rolled back, so only the in-memory results of the calculation remain.
                        if (objCurrentActivity.WorkMode == WorkModeType.New)
                        {
                            //В сделке отметки на вывод из тела сделки не нужны, так как ценности помещаются туда функциями
                            objProvider.Rollback();
                        }
                        else
                        {
                            //Следующий коллекция нужна просто для того чтобы наполнить ее ценностями, помеченными к удалению
                            //Это нужно, чтобы редактирование архива было проще, нежели удаление старых и вставка новых ценностей
                            RTreasureInDealCollection objDeletedCollection = new RTreasureInDealCollection();

                            // The Deleted entries are copied first and removed in a second loop,
                            // because removing from the collection while it is being enumerated
                            // would break the enumerator.
                            foreach (RTreasureInDeal objEntry in Deal.TreasureInDealCollection)
                            {
                                if (objEntry.Deleted == true)
                                    objDeletedCollection.Add(objEntry);
                            }

                            foreach (RTreasureInDeal objEntry in objDeletedCollection)
                                Deal.TreasureInDealCollection.Remove(objEntry);

                            // In edit mode the save and the sums are committed. The entries
                            // removed above also stop raising quotation changes, through
                            // CollectionChanged.
                            objProvider.Commit();
                        }
                    }
                }
                catch (RGeneralException ex)
                {
                    // Covers failures of Save or LoadAll outside the inner sums handler. Whatever
                    // is still open is rolled back.
                    if (objProvider.IsTransactionActive )
                        objProvider.Rollback();

                    ShowErrors(ex.ErrorCollection);
                }
            }
        }

        /// <summary>
        /// Calculation, like OK, is available in every mode except View.
        /// </summary>
        bool Calculate_CanClick()
        {
            if (this.IsNewOrEditDeal)
                return true;
            return false;
        }

        /// <summary>
        /// Count() here is the LINQ count over the sums collection; zero sums keep the pop-up
        /// disabled.
        /// </summary>
        bool ShowSumsPopUp_CanClick()
        {
            if (this.CalcSums.Count() > 0)
                return true;
            return false;
        }

        /// <summary>
        /// Генерация номера сделки
        /// Генерация основывается на дате исполнения
        /// </summary>
        void GenerateNumber_Click()
        {
            // Generates a new number on every click, based on the operation day date.
            Deal.GenerateNumber(ScriptState.ODDT);
        }

        /// <summary>
        /// Numbering, like Calculate, is available in every mode except View.
        /// </summary>
        bool GenerateNumber_CanClick()
        {
            if (this.IsNewOrEditDeal)
                return true;
            return false;
        }

        /// <summary>
        /// Flags each selected entry of the deal as Deleted instead of removing it, then releases
        /// or queues its treasure depending on the deal type.
        /// </summary>
        void RemoveTreasure_Click()
        {
            IList<IObject> objListForUnblocking = new List<IObject>();

            if (SelectedTreasures.Count > 0)
            {
                RTreasureInDeal objTreasureInDealFound;

                foreach (RTreasureInDeal objTreasureInDeal in SelectedTreasures)
                {
                    // The selection is matched back to the deal's own entry, and a selected row
                    // with no match is skipped.
                    objTreasureInDealFound = Deal.TreasureInDealCollection.Find(objTreasureInDeal);
                    if (objTreasureInDealFound != null)
                    { 
                        // Flag only. In edit mode Calculate removes flagged entries for good, and
                        // until then the Treasure setter can restore them.
                        objTreasureInDealFound.Deleted = true;
                        objListForUnblocking.Add(objTreasureInDealFound.Treasure);
                    }
                }

                //Разблокировка ценностей только если это не сделка с ФЛ
                if (Deal.TypeID != (long)DealType.PhysDeal)
                    BlockUnblockTreasures(objListForUnblocking, true);
                else //Для сделки с ФЛ пометки на удалении используются и для очищения сделки и для удаления ценностей при выходе из формы
                    MarkToDeleteTreasures(objListForUnblocking);

               //Обновление счетчика количества ценностей
                RaisePropertyChanged("TreasureInDealCollection");

                // The exclusion ID list depends on the Deleted flags just set, so the selector
                // parameters are raised again.
                RaisePropertyChanged(() => TreasureSelectOperationParameterList);
            }
        }

        #endregion

        #region Для контроля котировок и сумм
        /// <summary>
        /// Чтобы знать когда надо раситать сделку
        /// </summary>
        void objDeal_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            //Полное обновление параметров для ТО ввода ценностей, так как иначе нет возможности
            //определить какие ценности можно было выбрать для договора до выбора
            //Без полного обновления определяется только максимум: все ценности контрагента находящиеся
            //в нужном состоянии и не помеченные на вывод для последующего их удаления
            if (e.PropertyName == "TypicalTreasure")
            {
                // Dropping the cache makes the next read rebuild every filter from the new typical
                // treasure, not just the exclusion list.
                this.objTreasureSelectOperationParameterList = null;
                RaisePropertyChanged("TreasureSelectOperationParameterList");

                // The selector operation depends on the deal type, so the view is told to read it
                // again.
                RaisePropertyChanged("TreasureSelector");
            }

            // Both the sum and the VAT feed TotalSum, so a change to either raises it.
            if (e.PropertyName == "Sum")
                RaisePropertyChanged("TotalSum");

            if (e.PropertyName == "ValueAddedTaxSum")
                RaisePropertyChanged("TotalSum");
        }

        #endregion

        /// <summary>
        /// Изменение состояния ценностей. Если р_Unblock в false то блокировка, иначе снятие блокировки
        /// </summary>
        private void BlockUnblockTreasures(IList<IObject> p_objBlokingObjects, bool p_nUnblock)
        {
            // A null or empty list does nothing. p_nUnblock false blocks each object and true
            // unblocks it.
            if (p_objBlokingObjects != null && p_objBlokingObjects.Count > 0)
            {
                // A pooled provider is locked for the batch. Each object must be an
                // IBDObjectReference, or the cast in the loop throws.
                using (IRSaveProvider objProvider = REnvironment.Current.SaveProviderPool.GetProvider())
                lock (objProvider)
                {
                    try
                    {
                        // Every object in the list is blocked or unblocked in one transaction, so
                        // a failure leaves none of them changed.
                        objProvider.BeginTransaction(this.ScriptState);

                        foreach (IObject objBlockingObject in p_objBlokingObjects)
                        {
                            if (p_nUnblock == false)
                                this.ScriptState.BlockObject((IBDObjectReference)objBlockingObject, objProvider);
                            else
                                this.ScriptState.UnblockObject((IBDObjectReference)objBlockingObject, objProvider);
                        }

                        // Committed only after every object has been processed.
                        objProvider.Commit();
                    }
                    catch (RGeneralException ex)
                    {
                        //На случай если блокировка отменяется системой автоматически (По правилам не ясно что делать и блокировка очищается сразу)
                        if (objProvider.IsTransactionActive)
                            objProvider.Rollback();

                        // Errors are shown; the entries in the deal keep their flags.
                        ShowErrors(ex.ErrorCollection);
                    }
                }
                
            }
        }

        /// <summary>
        /// Удалить ценности(для удаления в случае если сделка была внесена на вывод)
        /// </summary>
        private void DeleteTreasures(IList<IObject> p_objDeletedObjects)
        {
            // Used only after a PhysDeal save. Each bar in the list is set to state Pick and
            // saved, and non-bar objects are skipped.
            if (p_objDeletedObjects != null && p_objDeletedObjects.Count > 0)
            {
                using (IRSaveProvider objProvider = REnvironment.Current.SaveProviderPool.GetProvider())
                lock (objProvider)
                {
                    try
                    {
                        objProvider.BeginTransaction(this.ScriptState);

                        foreach (IObject objBlockingObject in p_objDeletedObjects)
                        {
                            RBarOfPreciousMetal objBarOfPreciousMetal = objBlockingObject as RBarOfPreciousMetal;
                            if (objBarOfPreciousMetal != null)
                            {
                                // Each bar is saved on its own, but the shared transaction commits
                                // all of them or none.
                                objBarOfPreciousMetal.SetState(BarOfPreciousMetalStates.Pick);
                                ((IBaseObject)objBlockingObject).Save(objProvider);
                            }
                        }

                        // The bars' state changes are committed together.
                        objProvider.Commit();
                    }
                    catch (RGeneralException ex)
                    {
                        if (objProvider.IsTransactionActive)
                            objProvider.Rollback();

                        ShowErrors(ex.ErrorCollection);
                    }
                }

            }
        }

        /// <summary>
        /// Добавление ценностей в список редактирования для удалении при закрытии формы
        /// или после ее сохранения
        /// </summary>
        private void MarkToDeleteTreasures(IList<IObject> p_objDeletedObjects)
        {
            // The first call keeps the passed list itself, and later calls append to it. For
            // example, removing 2 bars and then 1 leaves 3 queued. Duplicates are not filtered.
            if (p_objDeletedObjects != null && p_objDeletedObjects.Count > 0)
            {
                if (objMarkedToKillTreasures == null)
                {
                    // Keeping the caller's list is enough, because RemoveTreasure_Click builds a
                    // fresh list on each call.
                    objMarkedToKillTreasures = p_objDeletedObjects;
                    return;
                }

                foreach (IObject objBlockingObject in p_objDeletedObjects)
                {
                    objMarkedToKillTreasures.Add(objBlockingObject);
                }
            }
        }
        #endregion
    }
}
