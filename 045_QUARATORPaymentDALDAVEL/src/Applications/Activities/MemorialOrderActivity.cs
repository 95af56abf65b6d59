#region Usings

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
    /// Мемориальный ордер
    /// </summary> 
    internal class MemorialOrderActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState"></param>
        public MemorialOrderActivity(IScriptState scriptState) : base(scriptState) { }


        /// <summary>
        /// Получить представление активити
        /// </summary>
        /// <returns></returns>
        protected override IView OnGetView()
        {
            return new MemorialOrderView();
        }

        /// <summary>
        /// Получить модель представления для активити
        /// </summary>
        /// <returns></returns>
        protected override IViewModel OnGetViewModel()
        {
            return new MemorialOrderViewModel(this);
        }

        /// <summary>
        /// Режим работы в виде идентификатора
        /// </summary>
        private NumberWrapper objWorkMode;

        /// <summary>
        /// Режим работы в виде идентификатора
        /// </summary>
        private NumberWrapper WorkModeID
        {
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
            // WorkModeID defaults to 0, so an unset mode maps to the enum member with value 0. The
            // cast reads Value.Value, which needs a non-null number.
            get { return (WorkModeType) WorkModeID.Value.Value; }
        }

        /// <summary>
        /// Ид шаблона оформления документа
        /// </summary>
        private NumberWrapper objTypicalDocID;

        /// <summary>
        /// Ид шаблона оформления документа
        /// </summary>
        private NumberWrapper TypicalDocID
        {
            get
            {
                if (objTypicalDocID == null)
                {
                    objTypicalDocID = new NumberWrapper(0);
                }

                return objTypicalDocID;
            }

            set { objTypicalDocID = value; }
        }

        /// <summary>
        /// Ид шаблона оформления документа
        /// </summary>
        public decimal? TypicalDoc
        {
            get { return TypicalDocID.Value; }
        }


        /// <summary>
        /// Исходный документ (бессчетное 
        /// платежное поручение)
        /// </summary>
        /// <remarks>идсп'..'</remarks>
        public NumberWrapper SourceDocID { get; set; }
        public decimal? OperationDocumentID
        {
            get
            {
                // A source document passed in explicitly takes priority. Otherwise the first
                // operation document's PrimaryObjectID is used, and null is returned if there are
                // none. SourceDocID has no lazy default, so an unassigned wrapper counts as no
                // source document.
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
        /// Счет клиента дебитуемый
        /// </summary>
        public NumberWrapper ClientAccID { get; set; }
        public decimal? ClientAccountID
        {
            get
            {
               // Like OperationDocumentID, this checks the wrapper itself for null before
               // reading its value.
               if(ClientAccID !=null && ClientAccID.Value != null)
                {
                    return ClientAccID.Value;
                }

               if (ScriptState.OperationDocuments.Count > 0)
               {
                    // Falls back to the same PrimaryObjectID as OperationDocumentID, so with no
                    // account passed in, both return the same number.
                    return ((IDraftOperationDocument)ScriptState.OperationDocuments[0]).PrimaryObjectID;
               }
                return null;
            }
            // Writes into the existing wrapper, so ClientAccID must be non-null before this setter
            // is used.
            set { ClientAccID.Value = value; }
        }

        /// <summary>
        /// Результат выполнения операции
        /// </summary>
        private NumberWrapper objResultID;

        /// <summary>
        /// Результат выполнения операции
        /// 0=введен
        /// 1=авторизован
        /// 2=отвергнут
        /// </summary>
        public NumberWrapper ResultID
        {
            get
            {
                if (objResultID == null)
                {
                    objResultID = new NumberWrapper(0);
                }
                return objResultID;
            }

            set { objResultID = value; }
        }

        /// <summary>
        /// Признак полей документа изменяются - 0/1
        /// </summary>
        private NumberWrapper objEditFlags;

        /// <summary>
        /// Признак полей документа изменяются - 0/1
        /// </summary>
        private NumberWrapper EditFlags
        {
            get
            {
                if (objEditFlags == null)
                {
                    objEditFlags = new NumberWrapper(0);
                }

                return objEditFlags;
            }

            set { objEditFlags = value; }
        }

        /// <summary>
        /// Признак полей документа изменяются - 0/1
        /// </summary>
        public decimal? EditFlagsValue
        {
            get { return EditFlags.Value; }
        }
        /// <summary>
        /// Идентификатор корректируемой ТГП 
        /// </summary>
        private NumberWrapper objCorrectedFHTP;

        /// <summary>
        /// Идентификатор корректируемой ТГП 
        /// </summary>
        private NumberWrapper CorrectedFHTP
        {
            get
            {
                if (objCorrectedFHTP == null)
                {
                    objCorrectedFHTP = new NumberWrapper(0);
                }

                return objCorrectedFHTP;
            }

            set { objCorrectedFHTP = value; }
        }
        /// <summary>
        /// Идентификатор корректируемой ТГП 
        /// </summary>
        public decimal? CorrectedFHTPValue
        {
            get { return CorrectedFHTP.Value; }
        }
        private NumberWrapper objFDID;
        /// <summary>
        /// Ид первого документа
        /// </summary>
        private NumberWrapper FDID
        {
            get
            {
                if (objFDID == null)
                {
                    objFDID = new NumberWrapper(0);
                }

                return objFDID;
            }

            set { objFDID = value; }
        }
        /// <summary>
        /// Ид первого документа
        /// </summary>
        public decimal? FDIDValue
        {
            get { return FDID.Value; }
        }
        /// <summary>
        /// Идентификатор ТГП в которой формируется документ
        /// </summary>
        /// <remarks>типгп</remarks>
        private NumberWrapper objFHTP;

        /// <summary>
        /// Идентификатор ТГП в которой формируется документ
        /// </summary>
        /// <remarks>типгп</remarks>
        private NumberWrapper FHTP
        {
            get
            {
                if (objFHTP == null)
                {
                    // Defaults to 3 when not passed in.
                    objFHTP = new NumberWrapper(3);
                }

                return objFHTP;
            }

            set { objFHTP = value; }
        }

        /// <summary>
        /// Идентификатор ТГП в которой формируется документ
        /// </summary>
        /// <remarks>типгп</remarks>
        public decimal? FHTPValue
        {
            get { return FHTP.Value; }
        }
        private StringWrapper objDefaultFlags;

        /// <summary>
        /// Значения полей документа, заполняемые по умолчанию МБ
        /// </summary>
        /// <remarks>фл</remarks>
        private StringWrapper DefaultFlags
        {
            get
            {
                if (objDefaultFlags == null)
                {
                    objDefaultFlags = new StringWrapper();
                }

                return objDefaultFlags;
            }

            set { objDefaultFlags = value; }
        }

        /// <summary>
        /// Значения полей документа, заполняемые по умолчанию МБ
        /// </summary>
        /// <remarks>фл</remarks>
        public string DefaultFlagsValue
        {
            get { return DefaultFlags.Value; }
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
        /// Начало выполнения активити
        /// </summary>
        /// <param name="activityParameters">параметрыajax запроса<see cref="IActivityParameters"/></param>
        protected override void OnStarting(IActivityParameters activityParameters)
        {
            // Document checks run only outside New mode; a new order needs no existing document.
            if (WorkMode != WorkModeType.New)
            {
                if (ScriptState.OperationDocuments.Count == 0)
                {
                    // The error is raised only when no document id can be resolved and FDID is
                    // explicitly 0.
                    if (!OperationDocumentID.HasValue && FDIDValue == 0 && FDIDValue.HasValue)
                    {
                        ScriptState.AddError("VBS04", ScriptState.OPID.ToString());
                        Terminate();
                    }
                }

                // More than one operation document is rejected, because the order works on a
                // single document.
                if (ScriptState.OperationDocuments.Count > 1)
                {
                    ScriptState.AddError("OPERDOC004", ScriptState.OPID.ToString());
                    Terminate();
                }
            }
            // The base OnStarting is called on every path, including after Terminate.
            base.OnStarting(activityParameters);
        }

    }
}
