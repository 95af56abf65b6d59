using System;

using QUARATOR.Core.OperationEngine;

using QUARATOR.Core;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;
using QUARATOR.Payment.DALDAVEL.Presentation;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;

namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
    {
    /// <summary>
    /// Активность, для фазы ввода платежного поручения (Российские банки)
    /// </summary>
    public class CreditPaymentActivity : RBasePhaseActivity
        {

        #region Конструктор

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState">Экземпляр интерфейса скрипта состояния операции</param>
        public CreditPaymentActivity ( IScriptState scriptState )
        : base(scriptState)
            {
            }// CreditPaymentActivity ( IScriptState scriptState )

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
            return new CreditPaymentView();
            }//IView OnGetView()
		
		/// <summary>
		/// ViewModel, в который усанавливается конкретный View
		/// </summary>
		protected override ViewModel.Core.IViewModel OnGetViewModel()
			{
			return new CreditPaymentViewModel( this );
			}// protected override ViewModel.Core.IViewModel OnGetViewModel()

        /// <summary>
        /// Обработка перед запуском
        /// Вызывается при запуске активности. Проверка входных параметров и обработка ошибок.
        /// </summary>
        protected override void OnStarting( IActivityParameters activityParameters )
            {
            // Unlike BankOrderActivity, non-New modes check only for more than one document.
            // Having no document and no id is allowed here.
            if ( WorkMode != WorkModeType.New )
                {
                if ( this.ScriptState.OperationDocuments.Count > 1 )
                    {
                    this.ScriptState.AddError("OPERDOC004", this.ScriptState.OPID.ToString() );
                    // The base start still runs after Terminate.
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
                // A default of 0 is created only when the wrapper is null. A wrapper with a null
                // value makes WorkMode throw.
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
                // The resolved account is cached in _accid, so later changes to ClientAccID or to
                // the documents are not seen once a value is set.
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
                           // This is reached only when ClientAccID is missing or empty. It stays
                           // null when there are no documents, so the lookup repeats on the next
                           // read.
                           _accid = base.ScriptState.OperationDocuments[0].PrimaryObjectID;
                           }//if ( base.ScriptState.OperationDocuments.Count > 0 )
                       }//if ( _accid == null )
                    }//if ( ! _accid.HasValue )
                    
                return _accid;
                }//get
            set
                {
                // An assigned value overrides both sources. Assigning null re-enables the lookup.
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
                // This uses the same caching as ClientAccountID: SourceDocID wins, then the first
                // document's PrimaryObjectID, and the result is fixed once non-null.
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
                // Unset SEID defaults to 0, so SEIDValue returns 0 rather than null unless a
                // null-valued wrapper is assigned.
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
        }// class CreditPaymentActivity
    }//namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
