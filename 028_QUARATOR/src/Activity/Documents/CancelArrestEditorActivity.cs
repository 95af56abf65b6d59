using System;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Document;
using QUARATOR.Business.Legal;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Operations;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Documents;
using QUARATOR.View.Documents;
using QUARATOR.View.Core;
using QUARATOR.Core;

namespace QUARATOR.Activity.Documents
{
    /// <summary>
    /// Действие редактирования документа Отмены ареста
    /// </summary>
    public class CancelArrestEditorActivity : RBasePhaseActivity
    {
        #region Конструкторы
        /// <summary>
        /// Конструктор
        /// </summary>
        public CancelArrestEditorActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }
        #endregion
        #region Параметры
        /// <summary>
        /// Идентификатор ареста
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдентификаторАреста")]
        public NumberWrapper ArrestID { get; set; }

        /// <summary>
        /// Идентификатор отмены ареста
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдентификаторОтменыАреста")]
        public NumberWrapper CancelArrestID { get; set; }

        /// <summary>
        /// РежимРедактирования
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимРедактирования")]
        public NumberWrapper EditMode { get; set; }
        #endregion
        #region Методы
        #region Инициализация
        /// <summary>
        /// Создание View
        /// </summary>
        /// <returns>View</returns>
        protected override IView OnGetView()
        {
            return new CancelArrestEditorWindow();
        }

        /// <summary>
        /// Collects the cancellation ID, mode and source arrest for the editor; absent values keep
        /// their defaults.
        /// </summary>
        protected override IViewModel OnGetViewModel()
        {
            // An absent cancellation ID is passed as 0.
            decimal cancelArrestID = 0;
            decimal? fromDocID = null;
            decimal? fromReestrID = null;
            ViewModelEditMode mode = ViewModelEditMode.View;

                if (CancelArrestID!=null && !CancelArrestID.IsNull)
                cancelArrestID =(decimal) CancelArrestID.Value;
            
            if (EditMode != null && !EditMode.IsNull)
            {
                int tempNbr = Convert.ToInt32(EditMode.Value);
                mode = (ViewModelEditMode)tempNbr;
            }
            
            // The arrest parameter becomes the register source of the cancellation.
            if (ArrestID!=null && !ArrestID.IsNull)
                fromReestrID = (decimal)ArrestID.Value;
            
            // Only when creating, and only if the first operation document has a nonzero base
            // type, is that base type passed on as the type of the source document.
            if (mode == ViewModelEditMode.NewObject && base.ScriptState.OperationDocuments.Count > 0 && ((IDraftOperationDocument)base.ScriptState.OperationDocuments[0]).PrimaryObjectBaseTypeID != 0)
            {
                // The base type ID is passed as the source document's type; the arrest above is
                // its ID.
                fromDocID = (decimal)((IDraftOperationDocument)base.ScriptState.OperationDocuments[0]).PrimaryObjectBaseTypeID;
            }
            return new CancelArrestEditorViewModel(this, cancelArrestID, mode, fromReestrID, fromDocID);
        }
        #endregion
        #endregion
    }
}
