using QUARATOR.Activity.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Card;
using QUARATOR.BusinessFactory;
using QUARATOR.CardFile.Applications.Activities;
using QUARATOR.Common;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.CardFile.Applications.ViewModels
{
    /// <summary>
    /// Model of the screen of a card source document that the operation creates and selects: the
    /// document of the operation's only document, or a new one of the type the step names, saved
    /// on OK and named by the operation's document; in the automatic mode it is saved and selected
    /// without the user.
    /// </summary>
    public class RCardSourceDocViewModel : RBaseEditablePhaseViewModel
    {
        private RBaseCardOperationSourceDoc sourceDoc;

        public RCardSourceDocViewModel(IActivity activity)
            : base(activity)
        {
            UseStandardUserConfirmFramework = true;
            // Without the user there is nobody to ask.
            ConfirmQuestionOnOk = CardSourceDocActivity.WorkMode != QUARATOR.Core.WorkModeType.AutoCreateAndSelect;
            QuestionTitleOnOk = "Сохранить первичный документ карты?";
            Title = ScriptState.BankOperation.TypicalOperation.Name;
            SetEditMode(ViewModelEditMode.Edit);
        }

        private RCardSourceDocActivity CardSourceDocActivity
        {
            get { return (RCardSourceDocActivity)Activity; }
        }

        /// <summary>
        /// The source document that the operation's document names, of the type chosen when it
        /// was created; while it names none, a new one of the operation's document.
        /// </summary>
        public RBaseCardOperationSourceDoc SourceDoc
        {
            get
            {
                if (sourceDoc == null && CardSourceDocActivity.CardSourceDocID != null)
                {
                    sourceDoc = RBusinessObjectFactory.Current.GetObject(CardSourceDocActivity.CardSourceDocID.Value,
                        CardSourceDocActivity.CardSourceDocTypeID) as RBaseCardOperationSourceDoc;
                }
                else if (sourceDoc == null)
                {
                    sourceDoc = RBusinessObjectFactory.Current.CreateObject(CardSourceDocActivity.CardSourceDocTypeID) as RBaseCardOperationSourceDoc;
                    sourceDoc.New = true;
                    sourceDoc.OperationDocumentID = ScriptState.OperationDocuments[0].ID;
                    // The card part comes with the kind of document chosen.
                    sourceDoc.PropertyChanged += (sender, e) =>
                    {
                        if (e.PropertyName == "Classifier")
                            RaisePropertyChanged(() => ExtendedCardSourceDoc);
                    };
                }
                return sourceDoc;
            }
        }

        /// <summary>
        /// The card part of a source document that carries one (an issue or a change of a card).
        /// </summary>
        public RCardSourceDoc ExtendedCardSourceDoc
        {
            get
            {
                RBaseCardSourceDoc cardSourceDoc = SourceDoc as RBaseCardSourceDoc;
                return cardSourceDoc == null ? null : cardSourceDoc.ExtendedCardSourceDoc;
            }
        }

        protected override bool OnCanOkCommand()
        {
            return base.OnCanOkCommand() && SourceDoc != null;
        }

        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            if (SourceDoc.NeedToSave)
            {
                SourceDoc.Save(provider);
            }
            // A document created here is named by the operation's document.
            if (CardSourceDocActivity.CardSourceDocID == null)
            {
                IOperationDocument document = ScriptState.OperationDocuments[0];
                document.PrimaryObjectID = SourceDoc.ID;
                document.PrimaryObjectBaseTypeID = SourceDoc.TypeID;
                document.Save(provider);
            }
            base.VirtOnSave(provider, okCommandParam);
        }
    }
}
