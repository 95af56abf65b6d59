using System;

using QUARATOR.Core.OperationEngine;

using QUARATOR.Core;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;
using QUARATOR.Payment.DALDAVEL.Presentation;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using QUARATOR.Business.BankOperation;

namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
    {
    /// <summary>
    /// Активность, для фазы ввода платежного поручения (Российские банки)
    /// </summary>
    public class DebitPaymentActivity : RBasePhaseActivity
        {

        #region Конструктор

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState">Экземпляр интерфейса скрипта состояния операции</param>
        public DebitPaymentActivity ( IScriptState scriptState )
        : base(scriptState)
            {
            }// DebitPaymentActivity ( IScriptState scriptState )

        #endregion Конструктор

        #region Методы базового класса

        /// <summary>
        /// Получить View для данной активности. View является окном отображения данных 
        /// и интерфейсом для взаимодействия с пользователем.
        /// Метод вызывается фреймворком при необходимости использования View. 
        /// В любой фазе может использоваться несколько разных активностей и активность выбирает View.
        /// </summary>
        /// <returns>View, используемый для данной активности или null, если View не требуется.</returns>
        protected override QUARATOR.View.Core.IView OnGetView()
            {
            return new DebitPaymentView();
            }//IView OnGetView()
		
		/// <summary>
		/// ViewModel, в который усанавливается конкретный View
		/// </summary>
		protected override ViewModel.Core.IViewModel OnGetViewModel()
			{
			return new DebitPaymentViewModel( this );
			}// protected override ViewModel.Core.IViewModel OnGetViewModel()

        /// <summary>
        /// Обработка перед запуском
        /// Вызывается при запуске активности. Проверка входных параметров и обработка ошибок.
        /// </summary>
        protected override void OnStarting( IActivityParameters activityParameters )
            {
            // This matches CreditPaymentActivity. It rejects only more than one document in
            // non-New modes, and the base start still runs afterward.
            if ( WorkMode != WorkModeType.New )
                {
                if ( this.ScriptState.OperationDocuments.Count > 1 )
                    {
                    this.ScriptState.AddError("OPERDOC004", this.ScriptState.OPID.ToString() );
                    this.Terminate();
                    }//if ( this.ScriptState.OperationDocuments.Count > 1 )
                }//if ( WorkMode != WorkModeType.New )

            base.OnStarting(activityParameters); 
            }//protected override void OnStarting( IActivityParameters activityParameters )
        #endregion Методы базового класса

        #region Параметры фазы
        /// <summary>
        /// Объект редактирования режима вкладки "Операционный день"
        /// </summary>
        private NumberWrapper objWorkMode;
        NumberWrapper WorkModeID
            {
            get
                {
                // Only a null wrapper gets the 0 default. A wrapper whose value is null makes
                // WorkMode throw on .Value.Value.
                if ( objWorkMode == null )
                    objWorkMode = new NumberWrapper(0);
                return objWorkMode;
                }//get
            set
                {
                objWorkMode = value; 
                }//set
            } // NumberWrapper WorkModeID
        /// <summary>
        /// Текущий режим работы для фазы(создание новой операции, изменение текущей операции, 
        /// отмена операции, удаление клиента)
        /// </summary>
        public WorkModeType WorkMode
            {
            get
                {
                return (WorkModeType)WorkModeID.Value.Value; 
                }//get
            }// WorkModeType WorkMode

        /// <summary>
        /// Код проводки учета для типа док-та для создания проводки учета
        /// </summary>
        public NumberWrapper TypicalSourceDocID
            {
            get{ 
                // TypicalSourceDocID and TypicalOperDocID default to 0 when unset, so a read never
                // returns null.
                if ( objTypicalSourceDocID == null )
                    objTypicalSourceDocID = new NumberWrapper( 0 );
                return objTypicalSourceDocID; 
                } //get 
            set
                {
                objTypicalSourceDocID = value; 
                } // set
            } // NumberWrapper TypicalSourceDocID
        private NumberWrapper objTypicalSourceDocID;

        /// <summary>
        /// Код проводки учета для типа операц док-та для создания проводки учета
        /// </summary>
        public NumberWrapper TypicalOperDocID
            {
            get
                { 
                if ( objTypicalOperDocID == null )
                    objTypicalOperDocID = new NumberWrapper( new decimal(0) );
                return objTypicalOperDocID; 
                } //get 
            set
                {
                objTypicalOperDocID = value; 
                } // set
            } // NumberWrapper TypicalOperDocID
        private NumberWrapper objTypicalOperDocID;

        public NumberWrapper ClientAccID { get; set; }
        private decimal? _accid;
        /// <summary>
        /// Идентификатор счета
        /// </summary>
        public decimal? ClientAccountID
            {
            get
                {
                // The account id is resolved once and cached: ClientAccID first, then the first
                // document's PrimaryObjectID. It stays null, and is re-resolved, while neither
                // yields a value.
                if ( ! _accid.HasValue )
                    {
                    if ( ClientAccID != null )
                        {
                        if ( ClientAccID.Value.HasValue )
                            {
                            _accid = ClientAccID.Value;
                            }//if ( ClientAccID.Value.HasValue )
                        }//if ( (ClientAccID != null) )

                   if ( _accid == null )
                       {
                       // Если код счета для платежа задан таким образом, 
                       // то вернем идентификатор из первого объекта операционного документа
                       if ( base.ScriptState.OperationDocuments.Count > 0 )
                           {
                           _accid = base.ScriptState.OperationDocuments[0].PrimaryObjectID;
                           }//if ( base.ScriptState.OperationDocuments.Count > 0 )
                       }//if ( _accid == null )
                    }//if ( ! _accid.HasValue )
                    
                return _accid;
                }//get
            set
                {
                _accid = value;
                }//set
            } // decimal? ClientAccountID
        
        /// <summary>
        /// Код проводки учета для новых операций
        /// </summary>
        public NumberWrapper SourceDocID{ get; set; }

        private decimal? _docid;
        /// <summary>
        /// Идентификатор документа
        /// </summary>
        public decimal? OperationDocumentID
            {
            get
                {
                // The document id is cached the same way as the account id. Both may resolve to
                // the same PrimaryObjectID when only documents are given.
                if ( ! _docid.HasValue )
                    {
                    if ( SourceDocID != null )
                        {
                        if ( SourceDocID.Value.HasValue )
                            {
                            _docid = SourceDocID.Value;
                           }//if ( SourceDocID.Value.HasValue )
                        }//if ( (SourceDocID != null) )
                    if ( _docid == null )
                        {
                        // Если код документа не задан таким образом, 
                        // то вернем идентификатор из первого объекта операционного документа
                        if ( base.ScriptState.OperationDocuments.Count > 0 )
                            {  
                            _docid = base.ScriptState.OperationDocuments[0].PrimaryObjectID;  
                            }//if ( this.ScriptState.OperationDocuments.Count > 0 )
                        }//if ( _docid == null )
                    }//if ( ! _docid.HasValue )
                return _docid;
                }//get
            set
                {
                // Setting a value bypasses resolution. Setting null restarts it on the next read.
                _docid = value;
                }//set
            } // decimal? OperationDocumentID

        /// <summary>
        /// Идентификатор детальной информации об операции, передающийся между бизнес-операциями
        /// </summary>
        /// <value>Идентификатор детальной информации об операции.</value>
        public NumberWrapper SEID
            {
            get
                {
                // SEID defaults to a wrapper holding 0, so SEIDValue is 0 when no SEID was passed.
                if ( this.objSEID == null )
                    {
                    this.objSEID = new NumberWrapper(0);
                    }//if ( this.objSEID == null )
                return objSEID; 
                }//get
            set
                {
                objSEID = value; 
                }//set
            } // NumberWrapper SEID
        /// <summary>
        /// Идентификатор детальной информации об операции, передающийся между бизнес-операциями
        /// </summary>
        /// <value>Значение идентификатора детальной информации об операции.</value>
        private NumberWrapper objSEID;
        public Nullable<decimal> SEIDValue
            {
            get{ 
                return this.SEID.Value;
                } //get 
            } // decimal? SEIDValue
        #endregion Параметры фазы
        }// class DebitPaymentActivity
    }//namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
