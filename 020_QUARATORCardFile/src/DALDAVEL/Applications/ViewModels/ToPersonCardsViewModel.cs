/*
 * Group-edits the card source documents of a to-person card batch. OnStarting copies presets from
 * the activity (the ban on a PIN envelope and express personalization) onto every document. After
 * that the user ticks "all cards" checkboxes and picks values. GroupModeOkSingle writes each
 * ticked value onto a document, and CanGroupModeOk allows this only while at least one box is
 * ticked. SaveDocuments saves all documents and runs the batch card generation operation in one
 * transaction, rolling back and showing errors on failure. The list of personalization centers is
 * the set of valuable-paper external systems that also appear in the list read by
 * RAdditionalCPIDCollection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using QUARATOR.Business.Card;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.CardFile.Applications.Activities;
using QUARATOR.CardFile.Applications.Common;
using QUARATOR.CardFile.DALDAVEL.Applications.ViewModels.ItemProperties;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core.XtraReports;
using QUARATOR.Framework.Presentation.MetaData;
using QUARATOR.ViewModel.Core;
using QUARATOR.CardFile.DALDAVEL.Applications.Activities;
using QUARATOR.Core.Cydalix;
using QUARATOR.DataExport.DALDAVEL.CSBatch;
using QUARATOR.BusinessFactory;
using QUARATOR.CardFile.DALDAVEL.Applications.DataExport;
using QUARATOR.Activity.Core;
using QUARATOR.CardFile.Presentation;
using QUARATOR.CardFile.DALDAVEL.Applications.Reports;
using QUARATOR.CardFile.DALDAVEL.Applications.ReportsConfig;
using QUARATOR.TypeManager.Preferences.Presentation;
using QUARATOR.Collection;
using QUARATOR.ExternalSystem.DALDAVEL.CSBatch;

namespace QUARATOR.CardFile.DALDAVEL.Applications.ViewModels
{
    public class ToPersonCardsViewModel : BaseMultiEditCardGroupOperationViewModel
    {
        /// <summary>
        /// Typed reference to the activity, which OnStarting uses to read the preset parameters.
        /// </summary>
        private ToPersonCardsActivity activity;

        public ToPersonCardsViewModel(IActivity activity)
            : base(activity)
        {
            this.activity = activity as ToPersonCardsActivity;
        }

        #region Справочники для грида

        /// <summary>
        /// Cache for HasProlongationDocument; null means it has not been computed yet.
        /// </summary>
        private bool? hasProlongationDocument = default(bool?);

        #endregion

        #region Свойства на грид

        private bool? presetDoNotUseEnvelopePIN;
        /// <summary>
        /// Получает или устанавливает значение поля "Запрет на конверт с PIN-кодом" для ВСЕХ карт (шаблон пакета персонализации).
        /// Изначально проставляется при запуске согласно определенному правилу, которое может быть изменено в редакторе документа.
        /// Это происходит в событии OnStarting activity.
        /// Если задано, то все редактирование будет выполняться по нему.
        /// </summary>
        public bool? PresetDoNotUseEnvelopePIN
        {
            get { return presetDoNotUseEnvelopePIN; }
            set
            {
                presetDoNotUseEnvelopePIN = value;
                RaisePropertyChanged(() => PresetDoNotUseEnvelopePIN);
            }
        }

        private bool? presetExpressPersonalization;
        /// <summary>
        /// Получает или устанавливает значение поля "Экспресс-персонализация" для ВСЕХ карт.
        /// Изначально проставляется при запуске согласно определенному правилу, которое может быть изменено в редакторе документа.
        /// Это происходит в событии OnStarting activity.
        /// Если задано, то все редактирование будет выполняться по нему.
        /// </summary>
        public bool? PresetExpressPersonalization
        {
            get { return presetExpressPersonalization; }
            set
            {
                presetExpressPersonalization = value;
                RaisePropertyChanged(() => PresetExpressPersonalization);
            }
        }

        /// <summary>
        /// Получает значение, определяющее наличие документов с операциями продления
        /// </summary>
        public bool HasProlongationDocument
        {
            get
            {
                // Computed once on first read and then cached, so documents added or changed later
                // do not change the result.
                if (!this.hasProlongationDocument.HasValue)
                {
                    // True when any document's card has application state 3 or 13. Each document
                    // is cast to RBaseCardOperationSourceDoc, so a document of another type throws
                    // InvalidCastException.
                    this.hasProlongationDocument = !(this.Documents.Where(d =>
                        ((RBaseCardOperationSourceDoc)d).Card.State.ApplicationStateID == 3 ||
                        ((RBaseCardOperationSourceDoc)d).Card.State.ApplicationStateID == 13)
                            .FirstOrDefault() == null);
                }

                return this.hasProlongationDocument.Value;
            }
        }

        /// <summary>
        /// Отмечен ли чекбокс для изменения ВСЕХ карт | Экспресс-персонализация
        /// </summary>
        public bool IsCheckedMultiIsExpressPersonalization
        {
            get { return isCheckedMultiIsExpressPersonalization; }
            set
            {
                isCheckedMultiIsExpressPersonalization = value;
                RaisePropertyChanged(() => IsCheckedMultiIsExpressPersonalization);
            }
        }

        private bool isCheckedMultiIsExpressPersonalization;
        private bool isMultiIsExpressPersonalization;

        public bool IsMultiIsExpressPersonalization
        {
            get { return isMultiIsExpressPersonalization; }
            set
            {
                isMultiIsExpressPersonalization = value;
                RaisePropertyChanged(() => IsMultiIsExpressPersonalization);
                // Setting a value also ticks the matching checkbox, so choosing a value in the UI
                // marks it to be applied by GroupModeOkSingle.
                IsCheckedMultiIsExpressPersonalization = true;
            }
        }

        /// <summary>
        /// Отмечен ли чекбокс для изменения ВСЕХ карт |  Персонализировать через ПУЗП
        /// </summary>
        public bool IsCheckedMultiIsDoNotChangePIN
        {
            get { return isCheckedMultiIsDoNotChangePIN; }
            set
            {
                isCheckedMultiIsDoNotChangePIN = value;
                RaisePropertyChanged(() => IsCheckedMultiIsDoNotChangePIN);
            }
        }

        private bool isCheckedMultiIsDoNotChangePIN;
        private bool isMultiIsDoNotChangePIN;

        public bool IsMultiIsDoNotChangePIN
        {
            get { return isMultiIsDoNotChangePIN; }
            set
            {
                isMultiIsDoNotChangePIN = value;
                RaisePropertyChanged(() => IsMultiIsDoNotChangePIN);
                // Picking a value ticks the checkbox in the same way as for express
                // personalization.
                IsCheckedMultiIsDoNotChangePIN = true;
            }
        }

        public bool IsCheckedMultiCardPersonalizationCenters
        {
            get { return isCheckedMultiCardPersonalizationCenters; }
            set
            {
                isCheckedMultiCardPersonalizationCenters = value;
                RaisePropertyChanged(() => IsCheckedMultiCardPersonalizationCenters);
            }
        }

        private bool isCheckedMultiCardPersonalizationCenters;

        /// <summary>
        /// Отмечен ли чекбокс для изменения ВСЕХ карт |  Запрет на конверт с PIN-кодом.
        /// </summary>
        public bool IsCheckedMultiIsDoNotUseEnvelopePIN
        {
            get { return isCheckedMultiIsDoNotUseEnvelopePIN; }
            set
            {
                isCheckedMultiIsDoNotUseEnvelopePIN = value;
                RaisePropertyChanged(() => IsCheckedMultiIsDoNotUseEnvelopePIN);
            }
        }

        private bool isCheckedMultiIsDoNotUseEnvelopePIN;
        private bool isMultiIsDoNotUseEnvelopePIN;

        /// <summary>
        /// Запрет на конверт с PIN-кодом для всех редактируемых карт.
        /// </summary>
        public bool IsMultiIsDoNotUseEnvelopePIN
        {
            get { return isMultiIsDoNotUseEnvelopePIN; }
            set
            {
                isMultiIsDoNotUseEnvelopePIN = value;
                // Unlike the other multi values, this setter leaves
                // IsCheckedMultiIsDoNotUseEnvelopePIN as it is. GroupModeOkSingle applies this
                // value only after that checkbox has been ticked separately.
                RaisePropertyChanged(() => IsMultiIsDoNotUseEnvelopePIN);
            }
        }

        /// <summary>
        /// Список доступных центров персонализации.
        /// </summary>
        public IList<IExternalSystem> MultiCardPersonalizationCenters
        {
            get
            {
                // Built once on first read from the external systems flagged ValuablePapers and
                // the additional center list for the current operation and phase.
                if (multiCardPersonalizationCenters == null)
                {
                    IExternalSystemManager sm = REnvironment.Current.SystemPreferences.ExternalSystemManager;
                    IExternalSystemCollection allSystems = sm.getSystems(ExternalSystemObjectFlags.ValuablePapers);

                    var rangeArray = new RAdditionalCPIDCollection(ScriptState);
                    rangeArray.Load();

                    if (rangeArray.Count > 0)
                    {
                        // An inner join on ID keeps only systems whose ID appears in the
                        // additional list. A duplicate ID in that list yields the same system
                        // twice.
                        var systemsInArray = allSystems.Join(rangeArray, 
                            all => all.ID,
                            rng => rng.ID,
                            (all, rng) => all);

                        // Sorted by ascending ID. For example, systems 5, 2 and 9 with list rows 2
                        // and 9 give 2, 9, and after the placeholder is inserted the list is -1,
                        // 2, 9.
                        multiCardPersonalizationCenters = new List<IExternalSystem>(systemsInArray).OrderBy(o => o.ID).ToList();
                        // Добавляем пустое значение, посколку не делаем проверку между картой и филиалом.
                        IExternalSystem defaultCPID = RBusinessObjectFactory.Current.CreateObject(typeof(IExternalSystem)) as IExternalSystem;
                        // ID -1 marks the empty entry. GroupModeOkSingle reads -1 as "use the
                        // center from the card's date range".
                        defaultCPID.ID = -1;
                        defaultCPID.New = true;

                        multiCardPersonalizationCenters.Insert(0, defaultCPID);
                    }
                    else 
                    {
                        // With no additional rows the list is empty and has no placeholder, so no
                        // center can be chosen for all cards.
                        multiCardPersonalizationCenters = new List<IExternalSystem>();
                    }
                }

                return multiCardPersonalizationCenters;
            }
        }

        private IList<IExternalSystem> multiCardPersonalizationCenters;

        /// <summary>
        /// Центр персонализации.
        /// </summary>
        public IExternalSystem MultiCardPersonalizationCenter
        {
            get { return multiCardPersonalizationCenter; }
            set
            {
                multiCardPersonalizationCenter = value;
                RaisePropertyChanged(() => MultiCardPersonalizationCenter);
                IsCheckedMultiCardPersonalizationCenters = true;
            }
        }

        IExternalSystem multiCardPersonalizationCenter;

        /// <summary>
        /// Получает или устанавливает значение аттрибута DoNotUseEnvelopePINOnCardRange
        /// </summary>
        public bool DoNotUseEnvelopePINOnCardRange
        {
            get
            {
                return doNotUseEnvelopePINOnCardRange;
            }
            set
            {
                doNotUseEnvelopePINOnCardRange = value;
                RaisePropertyChanged(() => DoNotUseEnvelopePINOnCardRange);
            }
        }

        private bool doNotUseEnvelopePINOnCardRange;

        #endregion

        /// <summary>
        /// Acts only on the selected document. It sets the authorization center from the card's
        /// date range; the as cast gives null when that center is not an RExternalSystem.
        /// </summary>
        private void SetDefaultCPID()
        {
            // При добавлении комплекта карт пакетом, проставляется ЦП выбранный в диалоге (например для второго пакета добавления).
            // По просьбе заказчика пр проставлении по кнопке - используем ЦП из ценовой группы
            SelectedDocument.AuthorizationCenter = SelectedDocument.Card.CardDateRange.PersonalizationCenter as RExternalSystem;
        }

        #region Переопределенные методы

        /// <summary>
        /// Called once for each document in group mode. Only fields whose checkbox is ticked are
        /// written, so unticked fields keep each document's own value.
        /// </summary>
        protected override void GroupModeOkSingle(RBaseCardSourceDoc doc)
        {
            if (this.IsCheckedMultiIsExpressPersonalization)
            {
                doc.IsExpressPersonalization = this.IsMultiIsExpressPersonalization;
            }

            // ТЗ: Договор с несколькими картами в статусе "Оформление персонализации" можно редактировать
            //     только с отметкой на операции"Персонализировать через ПУЗП" у выделенной карты
            if (this.IsCheckedMultiIsDoNotChangePIN)
            {
                // Cards in any state other than 3 or 13 keep their current value even when the
                // checkbox is ticked.
                if (doc.Card.State.ApplicationStateID == 3 || doc.Card.State.ApplicationStateID == 13)
                {
                    doc.IsDoNotChangePIN = this.IsMultiIsDoNotChangePIN;
                }
            }

            // Requires both a ticked checkbox and a chosen center. With only the checkbox ticked,
            // centers are left unchanged.
            if (this.IsCheckedMultiCardPersonalizationCenters && MultiCardPersonalizationCenter != null)
            {
                // если выбрано "пустое" значение, то используем ЦП установленный на карте (по сз - ЦП на ЦО), иначе - выбранное значение
                doc.AuthorizationCenter = (MultiCardPersonalizationCenter.ID == -1 ? doc.Card.CardDateRange.PersonalizationCenter : MultiCardPersonalizationCenter) as RExternalSystem;
            }

            if (this.IsCheckedMultiIsDoNotUseEnvelopePIN)
            {
                doc.IsDoNotUseEnvelopePIN = this.IsMultiIsDoNotUseEnvelopePIN;
            }
        }

        /// <summary>
        /// Null activity wrappers mean "no preset". For the card range flag, null is read as false.
        /// </summary>
        protected override void OnStarting()
        {
            PresetDoNotUseEnvelopePIN = activity.DoNotUseEnvelopePIN.IsNull ? null : (bool?)(activity.DoNotUseEnvelopePIN.Value.Value);
            PresetExpressPersonalization = activity.ExpressPersonalization.IsNull ? null : (bool?)(activity.ExpressPersonalization.Value.Value);
            DoNotUseEnvelopePINOnCardRange = !activity.DoNotUseEnvelopePINOnCardRange.IsNull ? activity.DoNotUseEnvelopePINOnCardRange.Value.Value : false;

            // When the card range flag is set, the envelope PIN preset is forced to true before
            // the loop.
            if (DoNotUseEnvelopePINOnCardRange)
            {
                PresetDoNotUseEnvelopePIN = true;
            }

            foreach (RBaseCardSourceDoc obj in Documents)
            {
                // в первую очередь меняем состояние флага DoNotUseEnvelopePIN, согласно установленным правилам.
                if (PresetDoNotUseEnvelopePIN.HasValue)
                {
                    // The flag is written only when it differs from the preset.
                    if (obj.IsDoNotUseEnvelopePIN != PresetDoNotUseEnvelopePIN.Value)
                    {
                        obj.IsDoNotUseEnvelopePIN = PresetDoNotUseEnvelopePIN.Value;
                    }
                }

                if (PresetExpressPersonalization.HasValue)
                {
                    if (obj.IsExpressPersonalization != PresetExpressPersonalization.Value)
                    {
                        obj.IsExpressPersonalization = PresetExpressPersonalization.Value;
                    }
                }
                
                // Если переопределять более нечего, то используем значения из карты.
                if (!PresetDoNotUseEnvelopePIN.HasValue || DoNotUseEnvelopePINOnCardRange)
                {
                    if (obj.Card.CardDateRange != null)
                    {
                        obj.IsDoNotUseEnvelopePIN = obj.Card.CardDateRange.NotUseEnvelopePIN;
                    }
                }
            }
        }

        protected override bool SaveDocuments()
        {
            bool result = false;

            // The provider is disposed by the using block on every path, including after a
            // rollback.
            using (var saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                try
                {
                    saveProvider.BeginTransaction(ScriptState);

                    // The save and the generation operation run in the same transaction, so both
                    // are committed together or both are rolled back.
                    Documents.Save(saveProvider);
                    Documents.ExecuteOperation(
                        saveProvider,
                        ScriptState,
                        RCardSourceDocOperationTypes.GenerateCardForCreateCardBath,
                        RNeedValidCardForTreeModes.PersonalizationPaymentPackage);
                                        
                    saveProvider.Commit();

                    // Reached only after Commit succeeds, so the method returns false on any
                    // exception.
                    result = true;
                }
                catch (RGeneralException ex)
                {
                    // Rollback runs only while a transaction is active, because the failure may
                    // have happened before BeginTransaction took effect.
                    if (saveProvider.IsTransactionActive)
                    {
                        saveProvider.Rollback();
                    }
                    // RGeneralException is caught first so that its ErrorCollection is shown. Any
                    // other exception is shown as a single error.
                    ShowErrors(ex.ErrorCollection);
                }
                catch (Exception ex)
                {
                    if (saveProvider.IsTransactionActive)
                    {
                        saveProvider.Rollback();
                    }
                    ShowErrors(ex);
                }
            }

            return result;
        }

        /// <summary>
        /// Selecting a document triggers nothing extra in this view model.
        /// </summary>
        protected override void OnSelectedDocument()
        {
        }

        public override bool CanGroupModeOk()
        {
            // True when any checkbox is ticked. If only the center box is ticked and no center is
            // chosen, this still returns true, but GroupModeOkSingle then changes nothing for
            // centers.
            return IsCheckedMultiIsExpressPersonalization ||
                   IsCheckedMultiIsDoNotChangePIN ||
                   IsCheckedMultiCardPersonalizationCenters ||
                   IsCheckedMultiIsDoNotUseEnvelopePIN;
        }

        #endregion

        #region Команды
        /// <summary>
        /// Each read returns a new command instance bound to SetDefaultCPID.
        /// </summary>
        public ICommand SetDefaultCPIDCommand { get { return new RDelegateCommand(SetDefaultCPID); } }
        #endregion
    }


    /// <summary>
    /// Справочник дополнительных ЦП, используемый для вычитки центров персонализации из операционной энвайроменты.
    /// </summary>
    [RReadCollection("RCARD_NET.GetOperationAdditionalCPIDList", ColID = "ID")]
    internal class RAdditionalCPIDCollection : RObjectCollection<RObject>
    {
        public RAdditionalCPIDCollection(IScriptState scriptState)
        {
            // The script state is kept so that the OPID and PHID properties can read it when the
            // collection is loaded.
            this.ScriptState = scriptState;
        }

        #region Поля

        /// <summary>
        /// Passed to the read procedure as p_nOPID, taken from the current script state.
        /// </summary>
        [RServiceProperty("p_nOPID")]
        private decimal OPID
        {
            get { return this.ScriptState.OPID; }
        }

        /// <summary>
        /// Passed as p_nPHID, with the phase id of the script state converted to decimal.
        /// </summary>
        [RServiceProperty("p_nPHID")]
        private decimal PHID
        {
            get { return (decimal)this.ScriptState.PHID; }
        }
        
        /// <summary>
        /// Marked as non-service so it is not sent as a parameter of the read procedure.
        /// </summary>
        [RNonServiceProperty]
        public IScriptState ScriptState { get; set; }

        #endregion
    }
}
