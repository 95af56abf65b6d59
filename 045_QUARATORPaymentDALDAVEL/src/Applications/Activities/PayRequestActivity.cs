/*
 * Drives the pay request screen, working out the work mode, the source document and the client
 * account from activity parameters or from the script state's operation documents. Each ID prefers
 * an explicitly passed wrapper value and otherwise uses PrimaryObjectID of the first operation
 * document. The client account is cached after it is first resolved. On start, any mode other than
 * New allows at most one operation document.
 */
#region Usings

using System;
using QUARATOR.Activity.Core;
using QUARATOR.Business.BankOperation;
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
    /// Создаёт заявку плателиво
    /// </summary>
    /// <remarks>
    /// Выполняет подготовку
    /// </remarks>
    public class PayRequestActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Режим работы в виде идентификатора
        /// </summary>
        private NumberWrapper objWorkMode;

        /// <summary>
        /// Режим работы в виде идентификатора
        /// </summary>
        private NumberWrapper WorkModeID
        {
            // The first read creates a wrapper holding 0, so WorkMode works even when no mode was
            // passed.
            get
            {
                if (objWorkMode == null)
                {
                    objWorkMode = new NumberWrapper(0);
                }
                return objWorkMode;
            }

            set { objWorkMode = value; }
        }

        /// <summary>
        /// Режим работы
        /// </summary>
        public WorkModeType WorkMode
        {
            // A wrapper that was assigned but holds no value makes Value.Value throw
            // InvalidOperationException. For example, a stored 0 casts to the WorkModeType member
            // whose value is 0.
            get { return (WorkModeType) WorkModeID.Value.Value; }
        }

        public PayRequestActivity(IScriptState scriptState) :
            base(scriptState) { }

        /// <summary>
        /// Оригинальный документ
        /// </summary>
        public NumberWrapper SourceDocID { get; set; }

        public decimal? OperationDocumentID
        {
            get
            {
                // An explicitly passed source document wins. Otherwise document 0's
                // PrimaryObjectID is used, and null is returned when there are no documents.
                if (SourceDocID != null && SourceDocID.Value != null)
                {
                    return SourceDocID.Value;
                }
                if (ScriptState.OperationDocuments.Count > 0)
                {
                    return ((IDraftOperationDocument) ScriptState.OperationDocuments[0]).PrimaryObjectID;
                }
                return null;
            }
        }

        /// <summary>
        /// Счет клиента
        /// </summary>
        public NumberWrapper ClientAccID { get; set; }

        /// <summary>
        /// Cache for ClientAccountID. Once it holds a value, later reads return it without
        /// consulting ClientAccID or the documents again.
        /// </summary>
        private Nullable<decimal> _accid;
        public decimal? ClientAccountID
        {
            get {
                // Resolution runs only while the cache is empty. If both sources give null, the
                // cache stays null and the lookup repeats on the next read.
                if (_accid == null)
                {
                    if (ClientAccID != null)
                    {
                        if (ClientAccID.Value != null)
                        {
                            _accid = ClientAccID.Value;
                        }
                    }

                    // The operation document is consulted only when ClientAccID was null or held
                    // no value.
                    if (_accid == null)
                    {
                        if (ScriptState.OperationDocuments.Count > 0)
                        {
                            _accid = ((IDraftOperationDocument) ScriptState.OperationDocuments[0]).PrimaryObjectID;
                        }
                    }
                }
                return _accid;
            }
            // An assigned value takes priority over both sources. Assigning null clears the cache,
            // so the next read resolves the account again.
            set { 
                _accid=value; 
            }
        }


        /// <summary>
        /// Получить представление активити
        /// </summary>
        /// <returns></returns>
        protected override IView OnGetView()
        {
            return new PayRequestView();
        }

        /// <summary>
        /// Получить модель представления для активити
        /// </summary>
        /// <returns></returns>
        protected override IViewModel OnGetViewModel()
        {
            return new PayRequestViewModel(this);
        }

        /// <summary>
        /// Начало выполнения активити
        /// </summary>
        /// <param name="activityParameters">параметры ajax запроса<see cref="IActivityParameters"/></param>
        protected override void OnStarting(IActivityParameters activityParameters)
        {
            // In New mode no document count is checked. In other modes more than one document adds
            // error OPERDOC004 with the operation ID and terminates. base.OnStarting is called in
            // every case, including after Terminate.
            if (WorkMode != WorkModeType.New)
            {
                if (ScriptState.OperationDocuments.Count > 1)
                {
                    ScriptState.AddError("OPERDOC004", ScriptState.OPID.ToString());
                    Terminate();
                }
            }
            base.OnStarting(activityParameters);
        }


    }
}
