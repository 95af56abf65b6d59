/*
 * Edit dialog view model for an RMOPSchema. OK asks for confirmation before saving changes to an
 * existing schema. The save step either deletes the schema after a second confirmation, or saves
 * it when the schema or its payment conditions changed. A new schema tied to an agreement is then
 * stored as that agreement's compulsory payment scheme, and the link is written to history, all
 * through the same save provider.
 */
using System;
using System.Linq.Expressions;
using QUARATOR.Activity.Core;
using QUARATOR.Agree.Agree;
using QUARATOR.BankProduct.Product;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.ViewModel.Core;

using RController_ImportType_DocDocType = System.Object;
using RController_ClassLocationType_ClassSubContentType = System.Object;
using System.Windows;

using QUARATOR.Business.Agree;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
    internal class MOPSchemaViewModel : RBaseEditablePhaseViewModel
    { 
        private RMOPSchema objMOPSchema;
        public MOPSchemaViewModel(IActivity activity)
            : base(activity)
        {
            this.UseStandardUserConfirmFramework = true;
            this.ConfirmQuestionOnOk = false;
        }

        public RMOPSchema MOPSchema
        {
            get
            {
                return this.objMOPSchema;
            }
            set
            {
                this.objMOPSchema = value;
                RaisePropertyChanged("MOPSchema");
            }
        }

        public string CancelButtonText
        {
            get
            {
                if (IsReadOnlyMode)
                {
                    return "Закрыть";
                }

                return "Отменить";
            }
        }

        protected override void OnOkCommand()
        {
            bool isOk = true;
            // Only an existing schema with unsaved changes is confirmed; answering No, also the
            // default button, skips base.OnOkCommand entirely.
            if (this.IsEditObject && MOPSchema.NeedToSave)
            {
                MessageBoxResult result = MessageBox.Show("Сохранить изменения?", "Подтверждение операции", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);

                if (result == MessageBoxResult.No)
                {
                    isOk = false;
                }
            }

            if (isOk)
                base.OnOkCommand();
        }

        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            // Delete mode acts only on a schema already stored (ID above 0); declining the prompt
            // deletes nothing.
            if (this.IsDeleteObject && this.MOPSchema != null && MOPSchema.ID > 0)
            {
                MessageBoxResult result = MessageBox.Show("Удалить схему?", "Подтверждение операции", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);

                if (result == MessageBoxResult.Yes)
                {
                    this.MOPSchema.Delete(provider);
                }
            }

            else if (IsCanEditObject)
            {
                // Changed payment conditions alone also trigger a save. When editing is not
                // allowed, this branch is skipped and nothing is written.
                if (this.MOPSchema.NeedToSave || this.MOPSchema.PaymentConditions.Changed)
                {
                    this.MOPSchema.Save(provider);

                    // Необходимо внести в параметры договора КУ схемы
                    if (this.MOPSchema.AgreementID > 0 && this.IsNewObject)
                    {
                        ((RCreditAgreeBase)this.MOPSchema.Agree).CompulsoryPaymentSchemeID = this.MOPSchema.ID;
                        // Runs after Save has given the schema its ID, which the agreement now
                        // holds as CompulsoryPaymentSchemeID; the cast requires an
                        // RCreditAgreeBase.
                        this.MOPSchema.Agree.Save(provider);

                        // Внести в историю связывание схемы для коректировки сроков платежей по договору
                        CorrectHistoryLinkMOPSchemaToAgreeAdarter adapter = new CorrectHistoryLinkMOPSchemaToAgreeAdarter(this.MOPSchema .ID, this.MOPSchema.AgreementID, ScriptState.ODDT);
                        // Records the link in history with the schema ID, the agreement ID and
                        // ScriptState.ODDT.
                        adapter.Execute(provider);
                    }
                }
            }

            // Runs whether the schema was deleted, saved or left alone, and also after a declined
            // delete.
            base.VirtOnSave(provider, okCommandParam);
        } 
    }
}
