using System;
using System.Linq;

using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;

using QUARATOR.Activity.Core;
using QUARATOR.Business.Client;
using QUARATOR.Business.Payment;
using QUARATOR.Financial;
using QUARATOR.View.Core;
using QUARATOR.Payment.DALDAVEL.Presentation;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;

namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
    {
    /// <summary>
    /// Активность, для фазы ввода платежного поручения (Российские банки)
    /// </summary>
    class BankOrderActivity : RBasePhaseActivity
        {
        #region Конструктор
        
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState">Экземпляр интерфейса скрипта состояния операции</param>
        public BankOrderActivity( IScriptState scriptState )
        : base(scriptState)
        {
        }// BankOrderActivity( IScriptState scriptState )

        #endregion Конструктор
        
        #region Параметры активности
        
        /// <summary>
        /// Backing field for WorkModeID; it stays null until the first read, and the getter then
        /// fills it with a wrapper holding 0.
        /// </summary>
        private NumberWrapper objWorkMode;
        private NumberWrapper objEditFlags;
        private StringWrapper objDefaultFlags;

        /// <summary>
        /// Идентификатор редактируемого документа
        /// </summary>
        public NumberWrapper SourceDocID
            {
            get;set;
            }

        /// <summary>
        /// Код счета для новок операций
        /// </summary>
        public NumberWrapper ClientAccID
            {
            get; set;
            }

        /// <summary>
        /// Код проводки учета для новых операций в МО на внутренних платежах
        /// </summary>
        public NumberWrapper FDID
            {
            get; set;
            }

        /// <summary>
        /// Текущий режим работы для фазы(создание новой операции, изменение текущей операции, 
        /// отмена операции, удаление контрагента)
        /// </summary>
        NumberWrapper WorkModeID
            {
            // On first read this creates a wrapper holding 0, so WorkMode has an object to read
            // even when the phase never passed a mode.
            get
                {
                if ( (objWorkMode == null) )
                    {
                    objWorkMode = new NumberWrapper(0);
                    }//if ( (objWorkMode == null) )

                return objWorkMode; 
                }//get

            set
                {
                objWorkMode = value; 
                }//set
            }// NumberWrapper WorkModeID

        /// <summary>
        /// Текущий режим работы для фазы(создание новой операции, изменение текущей операции, 
        /// отмена операции, удаление контрагента)
        /// </summary>
        public WorkModeType WorkMode
            {
            // The getter unwraps the nullable value with .Value. If a caller assigned a wrapper
            // whose value is null, this read throws instead of falling back to 0.
            get
                { 
                return (WorkModeType)WorkModeID.Value.Value; 
                }//get
            }// WorkModeType WorkMode
        
        /// <summary>
        /// Флаги редактирования для визуального отображения данных в окне расходного кассового ордера
        /// </summary>
        NumberWrapper EditFlags
            {
            get 
                {
                if ( (objEditFlags == null) )
                    {
                    objEditFlags = new NumberWrapper(0);
                    }//if ( (objEditFlags == null) )

                return objEditFlags; 
                }//get

            set
                {
                objEditFlags = value; 
                }//set
            }// NumberWrapper EditFlags

        /// <summary>
        /// Числовое значение, соответствующее установленным флажкам редактирования визуальных элементов 
        /// интерфейса прихода кассовой операции по операции по вкладу в наличной / безналичной форме
        /// </summary>
        public decimal? EditFlagsValue
            {
            get
                { 
                return this.EditFlags.Value; 
                }//get
            }
        
        /// <summary>
        /// Идентификатор документа
        /// </summary>
        public decimal? OperationDocumentID
            { 
            get 
                {
                // The explicit SourceDocID takes priority over the documents passed in.
                // SourceDocID has no lazy default, so an unassigned wrapper makes this read throw.
                decimal? objDocID = this.SourceDocID.Value;
                if ( objDocID.HasValue == true )
                    {
                    // Если идентификатор документа задан таким образом, 
                    // то вернем его
                    return this.SourceDocID.Value;
                    }//if ( docID.HasValue == true )
                    
                // Если идентификатор документа задан таким образом, 
                // то вернем идентификатор из первого объекта операционного документа
                if (this.ScriptState.OperationDocuments.Count > 0)
                    {  
                    // This falls back to the first operation document. OnStarting rejects more
                    // than one document outside New mode, so in that case there is no ambiguity.
                    return this.ScriptState.OperationDocuments[0].PrimaryObjectID;  
                    }//if (this.ScriptState.OperationDocuments.Count > 0)

                // Returns null when neither source gives an id. In New mode, OnStarting accepts
                // this state.
                return null;
                }//get
            }// decimal? OperationDocumentID
        
        /// <summary>
        /// Идентификатор счета
        /// </summary>
        public decimal? ClientAccountID 
            {
            get
                {
                // ClientAccID is checked for null here, unlike SourceDocID and FDID, so an unset
                // wrapper falls through to the document fallback.
                if ( (this.ClientAccID != null) )
                    {
                    if ( (this.ClientAccID.Value != null) )
                        {
                        // Если код счета для платежа задан таким образом, 
                        // то вернем его
                        return this.ClientAccID.Value;
                        }//if ( (this.ClientAccID.Value != null) )
                    }//if ( (this.ClientAccID != null) )

                // Если код счета для платежа задан таким образом, 
                // то вернем идентификатор из первого объекта операционного документа
                if (this.ScriptState.OperationDocuments.Count > 0)
                    {  
                    // When no account is given, this returns the same PrimaryObjectID as
                    // OperationDocumentID, so both ids come from the first document.
                    return this.ScriptState.OperationDocuments[0].PrimaryObjectID;  
                    }//if (this.ScriptState.OperationDocuments.Count > 0)
                
                return null;
                }//get

            set
                {
                // The setter writes through the wrapper without a null check, so it throws if
                // ClientAccID was never assigned.
                this.ClientAccID.Value = value;
                }//set
            }// decimal? ClientAccountID
        
        /// <summary>
        /// Идентификатор счета для платежа b проводки учета для новых операций 
        /// в МО на внутренних платежах
        /// </summary>
        public decimal? AccountingTransactionID
            {
            get
                {
                // FDID has no lazy default, so reading it before the phase assigns it throws.
                if ( (this.FDID.Value != null) )
                    {
                    // Если код счета для платежа задан таким образом, 
                    // то вернем его
                    return this.FDID.Value;
                    }//if ( (this.FDID.Value != null) )
                
                return null;
                }//get
            }// decimal? AccountingTransactionID

        /// <summary>
        /// Идентификатор дополнительной информации для аналитики
        /// </summary>
        public decimal? SEID
            {
            // This reads BankOperation.OperationDocuments, not ScriptState.OperationDocuments, and
            // returns that document's ID rather than its PrimaryObjectID.
            get
                {
                // Если идентификатор дополнительной информации задан таким образом, 
                // то вернем идентификатор из первого объекта операционного документа
                if (this.ScriptState.BankOperation.OperationDocuments.Count < 1)
                    {
                    return null;
                    }//if ( this.ScriptState.BankOperation.OperationDocuments.Count < 1)
                return this.ScriptState.BankOperation.OperationDocuments[0].ID;
                }//get
            }// decimal? SEID

        /// <summary>
        /// Список флагов, полученный из вызывающей фазы 
        /// </summary>
        /// <value>The default flags.</value>
        StringWrapper DefaultFlags
            {
            // On first read this creates an empty StringWrapper, so DefaultFlagsValue never
            // dereferences null.
            get 
                {
                if ( (objDefaultFlags == null) )
                    {
                    objDefaultFlags = new StringWrapper();
                    }//if ( (objDefaultFlags == null) )

                return objDefaultFlags;
                }//get

            set
                {
                objDefaultFlags = value; 
                }//set
            }// StringWrapper DefaultFlags
            
        /// <summary>
        /// Список флагов, полученный из вызывающей фазы 
        /// </summary>
        /// <value>The default flags value.</value>
        public string DefaultFlagsValue
            {
            get
                { 
                return this.DefaultFlags.Value; 
                }//get
            }// string DefaultFlagsValue
            
        #endregion Параметры активности
        
        #region Методы базового класса

        /// <summary>
        /// Получить View для данной активности. View является окном отображения данных 
        /// и интерфейсом для взаимодействия с пользователем.
        /// Метод вызывается фреймворком при необходимости использования View. 
        /// В любой фазе может использоваться несколько разных активностей и активность выбирает View.
        /// </summary>
        /// <returns>View, используемый для данной активности или null, если View не требуется.</returns>
        protected override IView OnGetView()
            {
            return new BankOrderView();
            }// IView OnGetView()

		/// <summary>
		/// ViewModel, в который усанавливается конкретный View
		/// </summary>
		protected override ViewModel.Core.IViewModel OnGetViewModel()
			{
			return new BankOrderViewModel( this );
			}// protected override ViewModel.Core.IViewModel OnGetViewModel()

        /// <summary>
        /// Обработка перед запуском
        /// Вызывается при запуске активности. Проверка входных параметров и обработка ошибок.
        /// </summary>
        protected override void OnStarting(IActivityParameters activityParameters)
            {
            // Only non-New modes must identify an existing document. New mode skips every check
            // below.
            if ( this.WorkMode != WorkModeType.New )
                {
                // Для операции изменения необходимо задевать хотя 
                // одно место, откуда мы возьмем идентификатор документа

                // Идентификатор документа из параметра
                if ( (this.ScriptState.OperationDocuments.Count == 0) && 
                    (this.OperationDocumentID == null) 
                    )
                    {
                    // проверим проводку учета
                    if ( FDID.Value == null )
                        {
                        // VBS04 is raised only when the documents, the explicit id and the
                        // accounting entry are all absent. Any one of the three lets the phase
                        // continue.
                        this.ScriptState.AddError("VBS04", this.ScriptState.OPID.ToString() );
                        this.Terminate();
                        }//if ( FDID.Value == null )
                    }//if ( (this.ScriptState.OperationDocuments.Count == 0) && (documentID != null) )
            
                // More than one document makes the edited document ambiguous, so the phase stops
                // with OPERDOC004.
                if ( this.ScriptState.OperationDocuments.Count > 1 )
                    {
                    this.ScriptState.AddError("OPERDOC004", this.ScriptState.OPID.ToString() );
                    this.Terminate();
                    }//if ( this.ScriptState.OperationDocuments.Count > 1 )
                }//if ( this.WorkMode != WorkModeType.New )
            
            // The base start runs even after Terminate, so base processing must tolerate an
            // activity that has already been terminated.
            base.OnStarting(activityParameters);
            }//OnStarting(IActivityParameters activityParameters)

        #endregion Методы базового класса
        }//BankOrderActivity
    }//namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
