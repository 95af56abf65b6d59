/*
 * Base view model for phases that apply one operation to a group of card source documents.
 * OnInitialize loads the documents from the script state, records the division of each operation
 * document, calls the OnStarting hook and selects the first document. Selection setters call the
 * subclass hooks and copy the selected document's validation errors into the property errors
 * through FixChangeProperty. OK runs the subclass SaveDocuments and closes only on success, while
 * Close records a user-cancel error. Setting Enabled to false takes a copy of the selection, which
 * RealSelectedDocuments returns, and setting it back to true restores it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Text;
using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Card;
using QUARATOR.Card.Model.Implementation;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.CardFile.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Базовый класс для групповых операций с картами
    /// </summary>
    public abstract class BaseCardGroupOperationViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Коллекция документов
        /// </summary>
        private RBaseCardSourceDocCollection documents;

        /// <summary>
        /// Измененные документы
        /// В список помещается только карта, ошибки которой обрабатываются в даннвый момент
        /// </summary>
        private Dictionary<decimal, RBaseCardSourceDoc> changedDocuments;


        
        /// <summary>
        /// Выбранный документ
        /// </summary>
        protected RBaseCardSourceDoc selectedDocument;

        /// <summary>
        /// Менеджер карт
        /// </summary>
        private ICardManager cardManager;

        /// <summary>
        /// Список выбранных документов
        /// </summary>
        protected IList selectedDocuments;

        /// <summary>
        /// Выбранный документ
        /// </summary>
        protected RBaseCardSourceDoc selectedDocumentCurrent;

        /// <summary>
        /// Список выбранных документов
        /// </summary>
        private IList selectedDocumentsCurrent;

        /// <summary>
        /// Свойство доступности карточки
        /// </summary>
        // Available from the start: only the group mode, while it is open, takes it away.
        private bool enabled = true;

        /// <summary>
        /// Запрет фиксации изменений свойства
        /// </summary>
        protected bool banForFixChangeProperty = false;

        /// <summary>
        /// Выполняет различные действия при загрузке данных
        /// </summary>
        protected abstract void OnStarting();

        /// <summary>
        /// Запись документов в БД
        /// </summary>
        protected abstract bool SaveDocuments();

        /// <summary>
        /// Действия при выборе одной карты
        /// </summary>
        protected abstract void OnSelectedDocument();

        /// <summary>
        /// Действия при выборе одной или нескольких карт
        /// </summary>
        protected abstract void OnSelectedDocuments();
        /// <summary>
        /// Подразделения, в которых была создана позиция расхода
        /// </summary>
        protected Dictionary<decimal, decimal> sourceDocDepartmentCash = new Dictionary<decimal, decimal>();

        public BaseCardGroupOperationViewModel(IActivity activity) : base(activity) { }

        #region ----Public Properties----
        /// <summary>
        /// Коллекция документов
        /// </summary>
        public RBaseCardSourceDocCollection Documents
        {
            get
            {
                return documents;
            }

            set
            {
                documents = value;
                RaisePropertyChanged(() => this.Documents);
            }
        }

        /// <summary>
        /// Измененные документы
        /// </summary>
        public Dictionary<decimal, RBaseCardSourceDoc> ChangedDocuments
        {
            get 
            {
                // Created on first read, so ChangedDocuments is never null; entries are keyed by
                // document ID and added only by FixChangeProperty.
                if (changedDocuments == null)
                {
                    changedDocuments = new Dictionary<decimal, RBaseCardSourceDoc>();
                }
                return this.changedDocuments; 
            }
        }

        /// <summary>
        /// Список выбранных документов
        /// </summary>
        public IList RealSelectedDocuments
        {
            get
            {
                // While Enabled is false the copy taken in the Enabled setter is returned;
                // otherwise the live SelectedDocuments list, which stays null when no documents
                // were loaded.
                if (selectedDocumentsCurrent == null)
                {
                    return SelectedDocuments;
                }
                return selectedDocumentsCurrent;
            }
        }
        
        /// <summary>
        /// Выбранный документ
        /// </summary>
        public virtual RBaseCardSourceDoc SelectedDocument
        {
            get 
            {
                return this.selectedDocument; 
            }
            set 
            {
                this.selectedDocument = value;
                this.RaisePropertyChanged(() => this.SelectedDocument);
                // A null selection only raises the notification; a non-null one runs the subclass
                // hook, validates the document and then copies its errors to the view, in that
                // order, so the errors shown come from the fresh validation.
                if (this.selectedDocument != null)
                {
                    OnSelectedDocument();
                    this.SelectedDocument.Validate();
                    FixChangeProperty();
                }
             }
        }

        /// <summary>
        /// Список выбранных документов
        /// </summary>
        public IList SelectedDocuments
        {
            get { return selectedDocuments; }
            set 
            { 
                selectedDocuments = value;
                RaisePropertyChanged(() => this.SelectedDocuments);
                RaisePropertyChanged(() => this.RealSelectedDocuments);
                // Runs on every assignment, including null; OnInitialize assigns an empty list and
                // adds to it afterwards, so at start-up the hook sees the list before the first
                // document is in it.
                OnSelectedDocuments();
            }
        }

        /// <summary>
        /// Менеджер карт
        /// </summary>
        protected ICardManager CardManager
        {
            get 
            {
                if (cardManager == null)
                {
                    // Read once from the system preferences and cached for the life of the view
                    // model.
                    cardManager = REnvironment.Current.SystemPreferences.CardManager;
                }
                return this.cardManager; 
            }
        }

        /// <summary>
        /// Свойство доступности карточки
        /// </summary>
        public bool Enabled
        {
            get 
            {
                return this.enabled; 
            }
            set 
            { 
                this.enabled = value;
                RaisePropertyChanged(() => this.Enabled);
                // Disabling copies the selected document and each selected document into the
                // Current fields; RealSelectedDocuments then returns that copy.
                if (!this.enabled)
                {
                    selectedDocumentCurrent = this.selectedDocument;
                    selectedDocumentsCurrent = new RBaseCardSourceDocCollection();
                    
                    // Throws when SelectedDocuments is null, so Enabled can be set to false only
                    // after a selection list has been assigned.
                    foreach(RBaseCardSourceDoc doc in this.SelectedDocuments)
                    {
                        selectedDocumentsCurrent.Add(doc);
                    }

                }
                else
                {
                    // Re-enabling writes the saved document straight into the field, bypassing the
                    // SelectedDocument setter, so no hook, validation or notification for
                    // SelectedDocument runs here.
                    if (selectedDocumentCurrent != null)
                    {
                        selectedDocument = selectedDocumentCurrent;
                        selectedDocumentCurrent = null;
                    }
                    if (selectedDocumentsCurrent != null)
                    {
                        foreach (RBaseCardSourceDoc doc in selectedDocumentsCurrent)
                        {
                            // The saved documents are appended to the live list as it stands at
                            // this moment.
                            SelectedDocuments.Add(doc);
                        }
                        selectedDocumentsCurrent = null;
                    }
                    
                }
                RaisePropertyChanged(() => this.RealSelectedDocuments);
                // IsLongAction is the inverse of Enabled: disabling starts a long action and
                // enabling ends it.
                IsLongAction = !enabled;
            }
        } 
        
        #endregion

        protected override void OnInitialize()
        {
            // The collection reads its documents from the script state; it must be loaded before
            // the division loop and the selection below.
            this.documents = new RBaseCardSourceDocCollection(ScriptState);
            documents.Load();

            // Every operation document is cast to IDraftOperationDocument, and only a positive
            // PrimaryObjectDivisionID is recorded, keyed by document ID; Dictionary.Add throws on
            // a repeated ID. Example: divisions 12 and 0 give one entry.
            foreach (IOperationDocument doc in ScriptState.OperationDocuments)
            {
                if (((IDraftOperationDocument)doc).PrimaryObjectDivisionID > 0)
                    sourceDocDepartmentCash.Add(((IDraftOperationDocument)doc).ID, ((IDraftOperationDocument)doc).PrimaryObjectDivisionID);
            }

            // OnStarting runs after loading but before the first document is selected, so subclass
            // set-up sees Documents but no selection.
            OnStarting();
            // With no documents nothing is selected and SelectedDocuments stays null; OnValidate
            // then reports the empty list.
            if (this.Documents.Count > 0)
            {
                this.SelectedDocument = (RBaseCardSourceDoc)this.Documents[0];
                SelectedDocuments = new List<RBaseCardSourceDoc>();
                SelectedDocuments.Add(SelectedDocument);
                // FixChangeProperty runs again for the first document; the ContainsKey check keeps
                // a single entry for it.
                this.FixChangeProperty();
            }
        }

        protected override void OnOkCommand()
        {
            bool result = this.SaveDocuments();
            // A failed save leaves the phase open; ActualNotPersCardsViewModel shows its errors
            // inside SaveDocuments.
            if (result)
            {
                base.OnOkCommand();
            }
        }

        protected override void OnCloseCommand()
        {
            // Any earlier errors are replaced by the single USER_CANCEL error before the base
            // close runs.
            this.ScriptState.ErrorCollection.Clear();
            this.ScriptState.ErrorCollection.Add(RError.USER_CANCEL);
            base.OnCloseCommand();
        }

        protected void FixChangeProperty(RBaseCardSourceDoc doc)
        {
            // Nothing happens when banForFixChangeProperty is set or doc is null; in that case the
            // current property errors are also left as they are.
            if (!banForFixChangeProperty && doc != null)
            {
                // The lock is taken on the dictionary instance returned by ChangedDocuments.
                lock (ChangedDocuments)
                {
                    if (!ChangedDocuments.ContainsKey(doc.ID))
                    {
                        ChangedDocuments.Add(doc.ID, doc);
                    }
                    RaisePropertyChanged(() => this.ChangedDocuments);
                }
                // All property errors are cleared first, so afterwards only the errors of this one
                // document are shown.
                ClearErrors();
                // Each validation error becomes one property error whose text joins the Parameters
                // of its inner errors, one per line. Example: inner errors with parameters A and B
                // give "A", a line break, then "B" under that error's PropertyName.
                foreach (ICardValidationError error in doc.ValidationErrors)
                {
                    StringBuilder sb = new StringBuilder();
                    bool first = true;
                    foreach (IError err in error.Errors)
                    {
                        if (!first)
                        {
                            sb.AppendLine();
                        }
                        sb.Append(err.Parameters);
                        first = false;
                    }
                    AddError(error.PropertyName, sb.ToString());
                }
            }
        }

        protected void FixChangeProperty()
        {
            this.FixChangeProperty(this.selectedDocument);
        }

        protected override void OnValidate()
        {
            base.OnValidate();
            // Both the error collection and the property errors are cleared after the base
            // validation, so each call rebuilds them from scratch.
            ErrorCollection.Clear();
            ClearErrors();
            if (Documents.Count == 0)
            {
                // An empty document list is reported under the key TEXT as a missing card list.
                SetError("TEXT", "Не указан список карт для обработки");
            }
            foreach(RBaseCardSourceDoc doc in Documents)
            {
                // Every document is validated here, not only the selected one.
                IErrorCollection validationErrors = doc.Validate();
                foreach(IError err in validationErrors)
                {
                    string cardNumber = doc.CardNumber;
                    // A non-empty reissue card number replaces the card number in the message.
                    if (doc.ExtendedCardSourceDoc != null && !string.IsNullOrEmpty(doc.ExtendedCardSourceDoc.ReissueCardNumber))
                    {
                        cardNumber = doc.ExtendedCardSourceDoc.ReissueCardNumber;
                    }
                    // Each message starts with the card number masked by RCardBase.MaskCardNumber,
                    // followed by the error text.
                    string text = "Карта " + RCardBase.MaskCardNumber(cardNumber) + ": " + err.Text;
                    // Entries with IsError false become warnings and the rest errors, both keeping
                    // the original code.
                    if (!err.IsError)
                    {
                        SetErrorOrWarning(new RWarning(err.Code, text));
                    }
                    else
                    {
                        SetErrorOrWarning(new RError(err.Code, text));
                    }
                }
            }
        }

    }
}
