/*
 * Gives the DoubleSimpleDocumentView and DoubleSimpleDocumentViewModel pair the identifiers of a
 * two-document operation, read from the first document of the script state's bank operation.
 * FirstDocumentID, SEID and SecondDocumentID each return null when the operation has no documents.
 * Otherwise they return that document's PrimaryObjectID, ID and SecondaryObjectID, and any further
 * documents are ignored. FormAccepted is the only value held by the activity itself; it is created
 * lazily with 0 and can be replaced through its setter.
 */
#region Usings

using System;
using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;
using QUARATOR.Payment.DALDAVEL.Presentation;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

#endregion

namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Создаёт два простых финансового документа
    /// </summary>
    internal class DoubleSimpleDocumentActivity : RBasePhaseActivity
    {

        //0 - Кассовый документ
        //1 - Расчетный документ
        //3 - Валютное распоряжение

        /// <summary>
        /// Создает Активити
        /// </summary>
        /// <param name="scriptState">контейнер данных сценария<see cref="IScriptState"/></param>
        public DoubleSimpleDocumentActivity(IScriptState scriptState) : base(scriptState)
        {

        }

        public decimal? FHTPValue
        {
            get { return (ScriptState.IDTP > 0) ? ScriptState.IDTP : ScriptState.IDTP; }
        }

        /// <summary>
        /// Backing field for FormAccepted; it stays null until the first read or an assignment.
        /// </summary>
        private NumberWrapper objFormAccepted;

        /// <summary>
        /// флаг ввода формы документа б/ч
        /// </summary>
        public NumberWrapper FormAccepted
        {
            get
            {
                // The first read creates a wrapper holding 0, so readers never get null unless
                // null was assigned through the setter.
                if (objFormAccepted == null)
                {
                    objFormAccepted = new NumberWrapper(0);
                }

                return objFormAccepted;
            }

            set { objFormAccepted = value; }
        }

        /// <summary>
        /// Получить представление активити
        /// </summary>
        /// <returns></returns>
        protected override IView OnGetView()
        {
            return new DoubleSimpleDocumentView();
        }

        /// <summary>
        /// Получить модель представления для активити
        /// </summary>
        /// <returns></returns>
        protected override IViewModel OnGetViewModel()
        {
            return new DoubleSimpleDocumentViewModel(this);
        }


        /// <summary>
        /// Ид корректируемого документа
        /// </summary>
        public decimal? FirstDocumentID
        {
            get
            {
                // With an empty document list this returns null instead of indexing, so callers
                // must handle a missing first document.
                if (ScriptState.BankOperation.OperationDocuments.Count < 1)
                {
                    return null;
                }

                // PrimaryObjectID of document 0 is the document being corrected; SecondDocumentID
                // reads SecondaryObjectID of the same entry.
                return ScriptState.BankOperation.OperationDocuments[0].PrimaryObjectID;
            }
        }
        
        // ид первого документа-,входвой параметр
        public decimal? SEID
        {
            get
            {
                if (ScriptState.BankOperation.OperationDocuments.Count < 1)
                {
                    return null;
                }

                return ScriptState.BankOperation.OperationDocuments[0].ID;
            }
        }

        /// <summary>
        /// Ид корректирующего документа
        /// </summary>
        public decimal? SecondDocumentID
        {
            get
            {
                if (ScriptState.BankOperation.OperationDocuments.Count < 1)
                {
                    return null;
                }

                // Both IDs come from one operation document, which holds the link between the
                // corrected and the correcting document.
                return ScriptState.BankOperation.OperationDocuments[0].SecondaryObjectID;
            }
        }
    }
}
