/*
 * Deletes a schedule-date calculation scheme without showing an activity screen. Process takes the
 * scheme id from ObjectID or from the single operation document, asks the user to confirm in a
 * Yes/No box, and deletes the scheme inside a save-provider transaction, rolling back and
 * rethrowing a wrapped error if it fails.
 */
namespace QUARATOR.Agree.DALDAVEL.Activity
{
    using System;
    using QUARATOR.Activity.Core;
    using QUARATOR.Agree.Agree;
    using QUARATOR.Business.BankOperation;
    using QUARATOR.Common;
    using QUARATOR.Core;
    using QUARATOR.Core.OperationEngine;
    using System.Windows;

    internal class LPKSchemaDeleteActivity : RNonInterfacePhaseActivity
    {
        /// <summary>
        /// Visible is set to false in the constructor, so the activity is hidden before it runs.
        /// </summary>
        public LPKSchemaDeleteActivity(IScriptState scriptState): base(scriptState) { this.Visible = false; }

        /// <summary>
        /// No lazy getter: ObjectID is null when the parameter is not supplied.
        /// </summary>
        NumberWrapper nObjectID;
        [ActivityParameter(AlternativeName = "ИдОбъекта")]
        public NumberWrapper ObjectID
        {
            get { return nObjectID; }
            set { nObjectID = value; }
        }

        /// <summary>
        /// Метод реализует обработку активности
        /// </summary>
        protected override void Process(IActivityParameters parameters)
        {
            // Stays null when no id source is found, which skips the confirmation and delete
            // below.
            RLPKSchema LPKSchema = null;
            //если задан параметр Код Объекта, то удаляем схему с этим идентификатором
            if (this.ObjectID != null && this.ObjectID.Value != null)
            {
                LPKSchema = new RLPKSchema(Convert.ToInt64(this.ObjectID.Value));
            }
                //если параметр Код Объекта не задан, то берем схему из операционного документа
            else if (this.ScriptState.OperationDocuments.Count == 1)
            {
                // With no ObjectID, exactly one operation document is required; its
                // PrimaryObjectID picks the scheme.
                LPKSchema = new RLPKSchema(this.ScriptState.OperationDocuments[0].PrimaryObjectID);
            }
            else
            {
                this.ScriptState.AddError("VBS04", this.ScriptState.OPID.ToString());
                base.Terminate();
            }
            // Only a positive id is deleted; a scheme with id 0 or less is skipped without asking.
            if (LPKSchema != null && LPKSchema.ID > 0)
            {
                // The default button is No, so pressing Enter does not delete.
                MessageBoxResult Result = MessageBox.Show("Удалить схему расчёта дат?", "Подтверждение операции", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
                if (Result == MessageBoxResult.Yes)
                {
                    // The provider comes from the shared pool and is disposed in finally on every
                    // path.
                    IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider();
                    try
                    {
                        saveProvider.BeginTransaction(this.ScriptState);
                        // Deleted is set before Delete is called on the open transaction.
                        LPKSchema.Deleted = true;
                        LPKSchema.Delete(saveProvider);
                        saveProvider.Commit();
                    }
                    catch (Exception Ex)
                    {
                        // Rolls back whatever part of the delete ran, then wraps the exception
                        // with a message and keeps the original as the inner exception.
                        saveProvider.Rollback();
                        throw new RGeneralException("Ошибка удаления схемы расчёта дат выполнения регламентных действий", "", Ex);
                    }
                    finally
                    {
                        if (saveProvider != null)
                            saveProvider.Dispose();
                    }
                }
            }
        }
    }
}
