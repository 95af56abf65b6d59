/*
 * Creates or loads a typical accounting transaction document, based on a numeric work mode read
 * from the activity. It exposes that document and its lookup lists (report forms, document codes,
 * storno templates, groups) for binding, and saves it in one transaction when OK is pressed. Most
 * selection properties keep no state of their own and read and write straight through to the
 * document. A collection of group selectors mirrors the document's Groups: ticking or unticking a
 * selector adds or removes that group. If the constructor fails, it reports the errors and
 * terminates the activity instead of throwing.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Financial.Enums;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.TypeManager.Report;
using QUARATOR.ViewModel.Core;

#endregion

namespace QUARATOR.Financial.DALDAVEL.TypicalAccountingDocument
{
    public class TypicalAccountingDocumentViewModel : QUARATOR.ViewModel.Core.RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Work mode code: 0 view, 1 add, 2 edit, 3 duplicate, as the switch cases label them; -1
        /// when the parameter is absent.
        /// </summary>
        private int workMode;
        /// <summary>
        /// Set only in modes 0, 2 and 3; it is also used in the not-found message.
        /// </summary>
        private decimal accountingDocumentID;

        public TypicalAccountingDocumentViewModel(IActivity activity)
            : base(activity)
        {
            try
            {
                // A null WorkModeID value becomes -1, which reaches the default case and raises
                // the missing-mode error.
                workMode = Convert.ToInt32((activity as TypicalAccountingDocumentActivity).WorkModeID.Value ?? -1);
                switch (workMode)
                {
                    case 1: //дополнение - создаем новый пустой объект
                        TypicalAccountingDocument = new RTypicalAccountingTransactionDocument();
                        TypicalAccountingDocument.New = true;
                        break;
                    case 0: //просмотр - получаем из БД
                    case 2: //редактирование - получаем из БД и делаем копию
                    case 3: //дупликация - получаем из БД
                        // A null ID becomes 0, which the check below rejects with the missing-ID
                        // error.
                        accountingDocumentID = (activity as TypicalAccountingDocumentActivity).AccountingDocumentID.Value ?? 0;
                        if (accountingDocumentID > 0)
                        {
                            try
                            {
                                TypicalAccountingDocument = REnvironment.Current.BusinessObjectFactory.CreateObject<RTypicalAccountingTransactionDocument>(accountingDocumentID);
                                // Only edit mode loads the object explicitly and then flags it
                                // New, the same flag mode 1 sets on an empty document.
                                if (workMode == 2)
                                {
                                    TypicalAccountingDocument.Load();
                                    TypicalAccountingDocument.New = true;
                                }
                            }
                            catch (RDBNotFoundException)
                            {
                                // The not-found case is rethrown as RGeneralException, so the
                                // outer handler below reports it along with the other parameter
                                // errors.
                                throw new RGeneralException("Типовой учетный документ с ИД = " + accountingDocumentID + " не найден");
                            }
                        }
                        else
                        {
                            throw new RGeneralException("Не указан параметр: Идентификатор типового учетного документа");
                        }
                        break;

                    default: //не определено: показываем сообщение и выходим
                        throw new RGeneralException("Не указан параметр: Режим работы");
                }
            }
            catch (RGeneralException gex)
            {
                // Errors are shown, copied into the script state and the activity is terminated,
                // but the object is still constructed; a null document is then replaced by an
                // empty one on first read.
                ShowErrors(gex.ErrorCollection);
                ScriptState.ErrorCollection.AddRange(gex.ErrorCollection);
                Activity.Terminate();
            }

        }

        public bool IsReadOnlyMode
        {
            // True only in view mode; the setter ignores any assigned value.
            get { return workMode == 0; }
            set
            {
            }
        }

        public bool IsCanEditObject
        {
            // The complement of IsReadOnlyMode, so it is true in modes 1, 2 and 3; assignments are
            // ignored.
            get { return workMode != 0; }
            set
            {
            }
        }

        private RTypicalAccountingTransactionDocument typicalAccountingDocument;
        public RTypicalAccountingTransactionDocument TypicalAccountingDocument
        {
            get
            {
                // Lazy fallback, so bindings never receive null even when the constructor failed.
                if (typicalAccountingDocument == null)
                {
                    typicalAccountingDocument = new RTypicalAccountingTransactionDocument();
                }
                return typicalAccountingDocument;
            }
            set
            {
                typicalAccountingDocument = value;
                NotifyPropertyChanged(() => TypicalAccountingDocument);
            }
        }

        private List<cutReport> reportsList;
        public List<cutReport> ReportsList
        {
            get
            {
                if (reportsList == null)
                {
                    // Fetched once on first read, limited to reports of type
                    // FormReportForDocument.
                    reportsList = RReportsList.GetByType(RReportType.FormReportForDocument);
                }
                return reportsList;
            }
            set
            {
                reportsList = value;
                NotifyPropertyChanged(() => ReportsList);
            }
        }

        public cutReport SelectedReport
        {
            // The selection is stored on the document's DocumentForm, so it is saved with the
            // document.
            get { return TypicalAccountingDocument.DocumentForm; }
            set
            {
                TypicalAccountingDocument.DocumentForm = value;
                NotifyPropertyChanged(() => SelectedReport);
            }
        }

        public RStandardCollection FinancialDocumentCodeList
        {
            get
            {
               // Each read asks the pool again; the setter discards the value and only raises a
               // notification.
               return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.FinancialDocumentCode);
            }
            set
            {
                NotifyPropertyChanged(() => FinancialDocumentCodeList);
            }
        }

        public RStandardCollectionItem SelectedFinancialDocumentCode
        {
            get
            {
                // DocCode is kept as a string and parsed back to an ID, so an empty code means no
                // selection.
                if (!string.IsNullOrEmpty(TypicalAccountingDocument.DocCode))
                {
                    return RStandardCollectionPull.GetStandardCollection(
                        RStandardCollectionTypes.FinancialDocumentCode)
                                                  .FindByID(Convert.ToInt32(TypicalAccountingDocument.DocCode));
                }
                return null;
            }

            set
            {
                if(value != null)
                {
                    // Pads the ID to at least two digits: ID 5 becomes "05", and reading it back
                    // converts "05" to 5; ID 123 stays "123".
                    TypicalAccountingDocument.DocCode = string.Format("{0:00}", value.ID);
                }
                else
                {
                    TypicalAccountingDocument.DocCode = string.Empty;
                }
                NotifyPropertyChanged(() => SelectedFinancialDocumentCode);
            }
        }

        public RCashDescription CashDescription
        {
            get
            {
                // The boolean maps to 0 or 1 and is cast to the enum: false gives value 0, true
                // gives value 1.
                return (RCashDescription)Convert.ToInt32(TypicalAccountingDocument.IsCash);
            }
            set
            {
                // Only the enum value 1 sets IsCash to true; every other value sets it to false.
                TypicalAccountingDocument.IsCash = ((int)value == 1);
                RaisePropertyChanged(() => CashDescription);
            }
        }

        private RStornoAssignmentTemplateCollection stornoAssignmentTemplateCollection;
        public RStornoAssignmentTemplateCollection StornoAssignmentTemplateCollection
        {
            get
            {
                if (stornoAssignmentTemplateCollection == null)
                {
                    // Created and loaded once on first read; later assignments are discarded.
                    stornoAssignmentTemplateCollection = new RStornoAssignmentTemplateCollection();
                    stornoAssignmentTemplateCollection.Load();

                }
                return stornoAssignmentTemplateCollection;
            }
            set
            {
                NotifyPropertyChanged(() => StornoAssignmentTemplateCollection);
            }
        }

        public RStornoAssignmentTemplate SelectedStornoAssignmentTemplate
        {
            get { return TypicalAccountingDocument.StornoAssignmentTemplate; }
            set
            {
                // Written straight onto the document, so the chosen template is saved with it.
                TypicalAccountingDocument.StornoAssignmentTemplate = value;
                NotifyPropertyChanged(() => SelectedStornoAssignmentTemplate);
            }
        }
        #region Группы

        private GroupSelectorCollection groupSelectors;

        public GroupSelectorCollection GroupSelectors
        {
            get
            {
                if (groupSelectors == null)
                {
                    // Built once on first read from the current document; assigning a new
                    // TypicalAccountingDocument later does not rebuild it.
                    groupSelectors = new GroupSelectorCollection();
                    // The handler is attached before items are added, so each selector added below
                    // gets its PropertyChanged subscription.
                    groupSelectors.CollectionChanged += GroupSelectorsOnCollectionChanged;
                    var availableGroups = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.GroupTypicalAccTrDoc);
                    foreach (var group in availableGroups)
                    {
                        // Pre-ticked when the document's Groups already has an item with the same
                        // ID. Because the constructor sets Selected before any subscription
                        // exists, building the list does not change Groups.
                        bool isSelected = this.TypicalAccountingDocument.Groups.FindByID(group.ID) != null;
                        groupSelectors.Add(new GroupSelector(isSelected, group));
                    }
                }

                return groupSelectors;
            }
        }

        /// <summary>
        /// Keeps subscriptions in step with the collection and calls RaiseNeedToSavePropertyChanged
        /// on every added or removed selector; removed items raise it before they are unsubscribed.
        /// </summary>
        private void GroupSelectorsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (GroupSelector newItem in e.NewItems)
                {
                    newItem.PropertyChanged += GroupSelectorOnPropertyChanged;
                    newItem.RaiseNeedToSavePropertyChanged();
                }
            }
            if (e.OldItems != null)
            {
                foreach (GroupSelector oldItem in e.OldItems)
                {
                    oldItem.RaiseNeedToSavePropertyChanged();
                    oldItem.PropertyChanged -= GroupSelectorOnPropertyChanged;
                }
            }
        }

        private void GroupSelectorOnPropertyChanged(object sender, PropertyChangedEventArgs property)
        {
            // Other property changes are ignored; a Selected change adds or removes the selector's
            // group on the document.
            if (property.PropertyName == "Selected")
            {
                var selector = sender as GroupSelector;
                if (selector.Selected)
                {
                    this.TypicalAccountingDocument.Groups.Add(selector.Group);
                }
                else
                {
                    this.TypicalAccountingDocument.Groups.Remove(selector.Group);
                }
            }
        }
        #endregion

        /// <summary>
        /// Begin, save and commit run on one provider. On RGeneralException the transaction is
        /// rolled back if still active and the errors are shown. The base OK handling still runs
        /// afterwards; any other exception type leaves the method before it.
        /// </summary>
        protected override void OnOkCommand()
        {
            using (var db = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                try
                {
                    db.BeginTransaction(ScriptState);
                    TypicalAccountingDocument.Save(db);
                    db.Commit();
                }
                catch (RGeneralException gex)
                {
                    if (db.IsTransactionActive)
                    {
                        db.Rollback();
                    }
                    REnvironment.Current.ValidateResultForm.ShowErrors(gex.ErrorCollection);
                }
            }

            base.OnOkCommand();
        }
    }

    #region Вспомогательные классы для работы с группами документов
    /// <summary>
    /// Pairs a standard-collection group item with a selection flag. The Selected setter raises
    /// PropertyChanged on every assignment, even when the value is unchanged.
    /// </summary>
    public class GroupSelector : RBaseObject
    {
        private bool selected;

        public GroupSelector(bool Selected, IStandardCollectionItem Group)
        {
            this.Selected = Selected;
            this.Group = Group;
        }

        public bool Selected
        {
            get { return selected; }
            set
            {
                selected = value;
                RaisePropertyChanged(() => Selected);
            }
        }

        public IStandardCollectionItem Group { get; set; }
    }

    /// <summary>
    /// Adds no members; the view model relies on the base collection's CollectionChanged event.
    /// </summary>
    public class GroupSelectorCollection : RBaseObjectCollection<GroupSelector>
    {
 
    }

    #endregion
}
