/*
 * Prepares the phase for a document that ends or suspends an agreement by settling, before the
 * phase starts, which document or agreement the editor works on. In modes other than creation, the
 * document ID comes from the parameter or else from the single operation document. That ID is
 * moved into the agreement ID when the document's type differs from DocumentType. In creation mode
 * an agreement ID is required, taken from the parameter or else from the first operation document.
 * Any RGeneralException raised on the way is copied into the script's errors and ends the activity
 * instead of starting it.
 */
using System.Collections.Generic;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;
using QUARATOR.Documents.DALDAVEL.Presentation;
using QUARATOR.Documents.DALDAVEL.Applications.ViewModels;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Agree;

namespace QUARATOR.Documents.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Документ об Окончании/Приостановлении действия договора
    /// </summary>
    public class AgreeCloseDocActivity : QUARATOR.Activity.Core.RBasePhaseActivity
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public AgreeCloseDocActivity(IScriptState scriptState)
            : base(scriptState)
        { }

        #region Параметры

        /// <summary>
        /// Режим работы
        /// </summary>
        [QUARATOR.Activity.Core.ActivityParameterAttribute(AlternativeName = "РежимРаботы")]
        public NumberWrapper WorkingModeParam { get; set; }

        /// <summary>
        /// Режим работы
        /// </summary>
        public int WorkingMode { get { return (int)WorkingModeParam.Value.Value; } }

        /// <summary>
        /// Идентификатор документа
        /// </summary>
        [QUARATOR.Activity.Core.ActivityParameterAttribute(AlternativeName = "ИдДокумента")]
        public NumberWrapper DocumentIdParam { get; set; }

        /// <summary>
        /// Идентификатор документа
        /// </summary>
        public decimal? DocumentId { get { return DocumentIdParam.Value; } set { DocumentIdParam.Value = value; } }

        /// <summary>
        /// Идентификатор договора
        /// </summary>
        [QUARATOR.Activity.Core.ActivityParameterAttribute(AlternativeName = "ИдДоговора")]
        public NumberWrapper AgreeIdParam { get; set; }

        /// <summary>
        /// Идентификатор договора
        /// </summary>
        public decimal? AgreeId { get { return AgreeIdParam.Value; } set { AgreeIdParam.Value = value; } }

        /// <summary>
        /// Период ожидания
        /// </summary>
        [QUARATOR.Activity.Core.ActivityParameterAttribute(AlternativeName = "ПериодОжидания")]
        public NumberWrapper WaitPeriodParam { get; set; }

        /// <summary>
        /// Период ожидания
        /// </summary>
        public decimal? WaitPeriod { get { return WaitPeriodParam.Value; } }

        /// <summary>
        /// Тип документа
        /// </summary>
        public long DocumentType { get { return 896; } }
        #endregion

        #region Overrides

        protected override void OnStarting(QUARATOR.Activity.Core.IActivityParameters activityParameters)
        {
            // Any mode value above 3 is treated as deletion, e.g. 5 becomes DeleteObject; values
            // up to 3 are cast as they are. WorkingMode reads the parameter's value directly, so
            // the parameter must hold a number.
            ViewModelEditMode mode = (WorkingMode > 3) ? ViewModelEditMode.DeleteObject : (ViewModelEditMode)WorkingMode;
            try
            {
                // With no operation documents, a non-create mode has nowhere else to get the
                // document from, so the ID parameter becomes mandatory.
                if (mode != ViewModelEditMode.NewObject && base.ScriptState.OperationDocuments.Count == 0)
                {
                    if (DocumentId == null) throw new QUARATOR.Common.RGeneralException("Не задан ID документа");
                }

                // More than one operation document is rejected in every mode, reporting OPERDOC004
                // with the operation ID.
                if (base.ScriptState.OperationDocuments.Count > 1)
                    throw new QUARATOR.Common.RGeneralException("OPERDOC004", base.ScriptState.OPID.ToString());

                if (mode != ViewModelEditMode.NewObject && base.ScriptState.OperationDocuments.Count == 1)
                {
                    if (DocumentId == null)
                    {
                        // The setter writes through to the ИдДокумента parameter wrapper, so the
                        // parameter itself now holds the ID.
                        DocumentId = ((IDraftOperationDocument)base.ScriptState.OperationDocuments[0]).PrimaryObjectID;
                        //если тип документа договора - AgreeId, а не DocumentId
                        if (DocumentType != base.ScriptState.OperationDocuments[0].PrimaryObjectTypeID)
                        {
                            // When the single document's type is not DocumentType, its ID belongs
                            // to the agreement, so it is moved to AgreeId and DocumentId is
                            // cleared.
                            AgreeId = DocumentId;
                            DocumentId = null;
                        }

                    }
                }
                if (mode == ViewModelEditMode.NewObject)
                {
                    if (!AgreeId.HasValue)
                    {
                        // With no agreement ID passed, the first operation document's primary
                        // object is used as the agreement.
                        AgreeId = ((IDraftOperationDocument)base.ScriptState.OperationDocuments[0]).PrimaryObjectID;
                        if (!AgreeId.HasValue)
                        {
                            throw new QUARATOR.Common.RGeneralException("Не задан ID договора при создании документа");
                        }
                    }
                }

                // Reached only after every check passes; on an error the base start is skipped.
                base.OnStarting(activityParameters);
            }
            catch (QUARATOR.Common.RGeneralException exc)
            {
                // The exception's own error collection, not the exception object, is appended to
                // the script's errors before the activity is terminated.
                base.ScriptState.ErrorCollection.AddRange(exc.ErrorCollection);
                base.Terminate();
            }
        }

        protected override QUARATOR.View.Core.IView OnGetView()
        {
            return new AgreeCloseDocView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new AgreeCloseDocViewModel(this);
        }
        #endregion
    }
}
