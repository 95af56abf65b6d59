/*
 * Shows or edits the documents provided under a letter of credit. The activity's WorkMode picks
 * the mode: 1 gives edit, any other value gives read. The title combines that mode with the
 * letter's name and registration date. LC lazily loads the letter of credit from the first
 * operation document. Validation gathers each document's errors. OK counts the documents whose
 * requisites are filled and asks for confirmation with a count-dependent wording. It stores the
 * count, warns when the letter's amount differs from the documents' total, and then runs the base
 * OK. Saving writes the letter only when at least one document has requisites; otherwise it
 * records a user cancel. Close always records a user cancel.
 */
using QUARATOR.Payment.DALDAVEL.Applications.Activities;
using QUARATOR.Payment.LetterOfCredit;
using System.Linq;
using QUARATOR.Common;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core;
using System.ComponentModel;
using System;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Payment.DALDAVEL.Presentation;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    public class LetterOfCreditDocsViewModel : RBaseEditablePhaseViewModel
    {
        private LetterOfCreditDocsActivity _activity;

        private RLetterCredit _lc;

        #region Constructors

        public LetterOfCreditDocsViewModel(IActivity activity)
            : base(activity)
        {
            _activity = activity as LetterOfCreditDocsActivity;

            this.UseStandardUserConfirmFramework = true;

            // Only the value 1 selects edit mode; 0 or any other value falls to read mode.
            if (_activity.WorkMode.Value.Value == 1)
            {
                this.WorkMode = WorkModeLCDocs.Edit;
            }
            else
            {
                this.WorkMode = WorkModeLCDocs.Read;
            }

            // Reading LC here triggers the lazy load during construction; {2:d} prints the
            // registration date as a short date in the current culture.
            string title = string.Format("{0} документов по аккредитиву № {1} от {2:d}",
                this.WorkMode == WorkModeLCDocs.Edit ? "Редактирование" : "Просмотр",
                LC.Name, LC.DateReg);

            Title = title;
        }

        #endregion

        #region Properties

        public WorkModeLCDocs WorkMode { get; set; }

        public bool IsReadOnly
        {
            get
            {
                return WorkMode == WorkModeLCDocs.Read;
            }
        }

        /// <summary>
        /// Maps WorkMode onto the documents control's mode: Edit gives EditModeProvide, Read gives
        /// ReadOnlyProvide.
        /// </summary>
        public LetterOfCreditDocsControl.DocControlMode DocMode
        {
            get
            {
                if (WorkMode == WorkModeLCDocs.Edit)
                {
                    return LetterOfCreditDocsControl.DocControlMode.EditModeProvide;
                }
                else
                {
                    return LetterOfCreditDocsControl.DocControlMode.ReadOnlyProvide;
                }
            }
        }

        /// <summary>
        /// The numeric values line up with the activity's WorkMode code, where 1 means edit.
        /// </summary>
        public enum WorkModeLCDocs
        {
            Read = 0,
            Edit = 1
        }

        public RLetterCredit LC
        {
            get
            {
                if (_lc == null)
                {
                    _lc = _lcLoad(_activity);

                    _lc.Load();
                    // Flags provided documents as editable whatever WorkMode is; the read-only
                    // state is exposed separately through IsReadOnly and DocMode.
                    _lc.DocList.IsEditProvidedDoc = true;

                    if (_lc != null)
                        _lc.PropertyChanged += new PropertyChangedEventHandler(_lc_PropertyChanged);
                }
                return _lc;
            }
        }

        void _lc_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
          
        }

        private RLetterCredit _lcLoad(LetterOfCreditDocsActivity act)
        {
            decimal lcID = ScriptState.OperationDocuments[0].PrimaryObjectID;
            return RBusinessObjectFactory.Current.CreateObject<RLetterCredit>(lcID);
           
        }

        #endregion

        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            if (LC != null && LC.DocList != null)
            {
                // Counts documents whose Requisites are non-empty; for example, three documents
                // with one filled give 1, so the letter is saved.
                int kolDoc = LC.DocList.Count(doc => !string.IsNullOrEmpty(doc.Requisites));
                if (kolDoc > 0)
                {
                    LC.Save(provider);
                }
                else
                {
                    // With no filled document nothing is saved. The errors are replaced by
                    // USER_CANCEL so the outcome reads as a cancel.
                    ShowMessageWindow("Не были введены реквизиты ни одного предоставленного документа. " +
                        "Форма ввода будет закрыта без сохранения данных.", 
                        "Ввод предоставленных документов.",
                          MessageBoxServiceButton.Ok, MessageBoxServiceImage.Warning);

                    this.ErrorCollection.Clear();
                    this.ErrorCollection.Add(RError.USER_CANCEL);
                }
                
            }

           // The base save runs in both branches, after the letter of credit is saved.
           base.VirtOnSave(provider, okCommandParam);
        }

        protected override void OnValidate()
        {
            if (LC != null && LC.DocList != null)
            {
                // Errors are cleared only when a document list exists; otherwise earlier errors
                // are left for the base validation.
                ErrorCollection.Clear();

                foreach (var doc in LC.DocList)
                {
                    var errors = doc.Validate();
                    foreach (var err in errors)
                    {
                        if (err.IsError)
                        {
                            // Only entries flagged IsError are reported, each prefixed with the
                            // document's name.
                            this.SetError(err.Code, string.Format("Ошибка ввода документа {0}: {1}", doc.Name, err.Text));
                        }
                    }
                }
            }

            base.OnValidate();
        }

        #region Command

        protected override bool OnCanOkCommand()
        {
            // Uses the same filled-requisites count as saving, so OK stays disabled until at least
            // one document has requisites and LC has changes.
            bool result = base.OnCanOkCommand()
                && LC != null && LC.NeedToSave  && LC.DocList != null
                && LC.DocList.Count(doc => !string.IsNullOrEmpty(doc.Requisites)) > 0;

            return result;
        }

        protected override void OnOkCommand()
        {
            if (LC != null && LC.DocList != null)
            {
                {
                    int kolDoc = LC.DocList.Count(doc => !string.IsNullOrEmpty(doc.Requisites));
                    if (kolDoc > 0)
                    {
                        string question;
                        // Picks the wording by count: 1 uses the singular form, 2 to 4 the second
                        // form, and 5 or more the third. For example, 3 takes the second branch,
                        // while 11 and 21 both take the third.
                        if (kolDoc == 1)
                        {
                            question = string.Format("Был введен {0} предоставленный документ. Сохранить данные?", kolDoc);
                        }
                        else if (kolDoc < 5)
                        {
                            question = string.Format("Было введено {0} предоставленных документа. Сохранить данные?", kolDoc);
                        }
                        else
                        {
                            question = string.Format("Было введено {0} предоставленных документов. Сохранить данные?", kolDoc);
                        }

                        MessageBoxServiceResult dlgresult = ShowMessageWindow(question,
                            "Ввод предоставленных документов.",
                            MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Question);

                        // Answering No leaves the method without calling the base OK, so the form
                        // stays open.
                        if (dlgresult == MessageBoxServiceResult.Yes)
                        {
                            // DocCount is stored before the sum check, so it is set whether or not
                            // the totals match.
                            LC.DocCount = kolDoc;

                            // The amount comparison happens only when every document is correct;
                            // otherwise the base OK runs straight away.
                            if (LC.DocList.IsAllCorrect)
                            {
                                //если правильный документ по сумме не сходится, то перевод в дальнейшие состояния невозможен
                                if (LC.Summ != null && LC.Summ.Amount.HasValue && LC.Summ.Amount.Value != LC.DocList.SummAll)
                                {
                                    question = string.Format("Сумма по аккредитиву {0:C2} не соответствует сумме по предоставленным документам {1:C2}.\n\r"+
                                        "Аккредитив не может быть переведен в следующее состояние, пока суммы не будут совпадать.\n\r"+
                                        "Продолжить сохранение?", LC.Summ.Amount.Value, LC.DocList.SummAll);
                                     dlgresult = ShowMessageWindow(question,
                                        "Ввод предоставленных документов.",
                                        MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Warning);

                                    if(dlgresult != MessageBoxServiceResult.Yes)
                                    {
                                        return;
                                    }
                                    else
                                    {
                                        base.OnOkCommand();
                                        return;
                                    }
                                }

                                base.OnOkCommand();
                                return;
                            }
                            else
                            {
                                base.OnOkCommand();
                                return;
                            }
                        }
                    }
                    else
                    {
                        // With no filled document the user is only informed; the base OK is not
                        // called.
                        ShowMessageWindow("Не было введено реквизитов ни одного предоставленного документа. " +
                        "Форма ввода будет закрыта без сохранения данных.",
                        "Ввод предоставленных документов.",
                          MessageBoxServiceButton.Ok, MessageBoxServiceImage.Warning);
                    }

                    
                }
            }

        }

        protected override void OnCloseCommand()
        {
            this.ErrorCollection.Clear();

            // Close always records USER_CANCEL, replacing any earlier errors.
            this.ErrorCollection.Add(RError.USER_CANCEL);

            base.OnCloseCommand();
        }

        #endregion

    } // класс
} //namespace
