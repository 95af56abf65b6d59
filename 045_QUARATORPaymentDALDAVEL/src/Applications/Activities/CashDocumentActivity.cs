using System.Collections.Generic;

using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;
using QUARATOR.Activity.Core;
using QUARATOR.Payment.DALDAVEL.Presentation;
using QUARATOR.Business.BankOperation;

namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
    {
    /// <summary>
    /// Активность, для фазы ввода кассового документа
    /// </summary>
    public class CashDocumentActivity : RBasePhaseActivity
        {
        #region Конструктор

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState">Экземпляр интерфейса скрипта состояния операции</param>
        public CashDocumentActivity( IScriptState scriptState )
            : base(scriptState)
            {
            }// CashDocumentActivity( IScriptState scriptState )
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
                // Types 948 and 745 share the receipt screen. Any other type, including the
                // default 0, gets no view.
                if ( this.TypeID.Value == 948 ||
                     this.TypeID.Value == 745 ) 
                    return new CashReceiptView();
                if ( this.TypeID.Value == 949 )
                    return new CashDisbursementView();
                if ( this.TypeID.Value == 951 )
                    return new CashCheckView();
                return null;
            }//GetView()

        /// <summary>
        /// 
        /// Создает соответствующую модель связывания для вида <see cref="QUARATOR.Payment.DALDAVEL.Applications.Activities.CashDocumentActivity"/>.
        /// 
        /// </summary>
        /// <returns>Новая модель вида для связывания.</returns>
        protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
            {
            return new CashDocumentViewModel( this );
            }// protected override IViewModel OnGetViewModel()

        #endregion Методы базового класса

        #region Параметры активности

        /// <summary>
        /// Тип вызванной операции
        /// </summary>
        private NumberWrapper typeID;
        /// <summary>
        /// The getter also replaces a wrapper whose value is null, so an empty input becomes 0. A
        /// wrapper the caller assigned is discarded in that case.
        /// </summary>
        public NumberWrapper TypeID
            {
            get
                {
                if (this.typeID == null || ! this.typeID.Value.HasValue)
                    this.typeID = new NumberWrapper(0);
                return this.typeID;
            }
            set
                { 
                this.typeID = value;
                } // set
            } // public NumberWrapper TypeID

        /// <summary>
        /// Объект редактирования режима вкладки "Операционный день"
        /// </summary>
        private NumberWrapper objWorkMode;
        NumberWrapper WorkModeID
            {
            get
                {
                // A missing or null-valued mode is reset to 0, so the .Value.Value read in
                // WorkMode cannot throw here.
                if (this.objWorkMode == null || ! objWorkMode.Value.HasValue )
                    this.objWorkMode = new NumberWrapper(0);
                return objWorkMode;
                }//get

            set
                {
                this.objWorkMode = value; 
                }//set
            } // NumberWrapper WorkModeID

        /// <summary>
        /// Текущий режим работы для фазы(создание новой операции, изменение текущей операции, 
        /// отмена операции, удаление контрагента)
        /// </summary>
        public WorkModeType WorkMode
            {
            get
                {
                return (WorkModeType)this.WorkModeID.Value.Value; 
                }//get
            }// WorkModeType WorkMode


        /// <summary>
        /// Код счета для платежа
        /// </summary>
        public NumberWrapper AccountID
            {
            get
                {
                // Like TypeID, a null-valued wrapper is swapped for one holding 0, so later writes
                // through AccountID.Value land on this fresh instance.
                if ( this.accountID == null || ! accountID.Value.HasValue )
                    this.accountID = new NumberWrapper(0);

                return accountID;
                } // get
            set
                {
                this.accountID = value;
                } // set
            } // NumberWrapper AccountID
        
        private NumberWrapper accountID;
        /// <summary>
        /// Вычисление счета
        /// </summary>
        public decimal ClientAccountID
            {
            get
                {
                // Both 0 and null mean "not given". Either one triggers the lookup in the first
                // operation document.
                if ( this.AccountID.Value == null || 
                     this.AccountID.Value == 0
                     )
                    {
                    if ( base.ScriptState.OperationDocuments.Count > 0 )
                        {
                        // The document's id is cached in the wrapper, so later reads skip the
                        // lookup. If the document's PrimaryObjectID is null, the cached value
                        // stays null.
                        this.AccountID.Value = base.ScriptState.OperationDocuments[0].PrimaryObjectID;  
                        }//if ( this.ScriptState.OperationDocuments.Count > 0 )
                    }// if

                // This returns 0 when neither the parameter nor any document supplies an account.
                return this.AccountID.Value.GetValueOrDefault(0);
                }//get

                } // decimal ClientAccountID
        

        /// <summary>
        /// Объект сообщения для свойства "Сумма"
        /// </summary>
        private NumberWrapper amount;
        NumberWrapper AmountInMinimalUnit
            {
            get
                {
                // A null-valued wrapper is replaced with an empty one, so the null amount
                // survives. InputAmountInMinimalUnit then turns it into 0.
                if ( amount == null || ! amount.Value.HasValue )
                    amount = new NumberWrapper();

                return amount;
                }//get

            set
                { 
                amount = value; 
                }//set
            } // NumberWrapper AmountInMinimalUnit

        /// <summary>
        /// Сумма в вычтенного комиссионного сбора в копейках
        /// </summary>
        public decimal InputAmountInMinimalUnit
            {
            get
                {
                return this.AmountInMinimalUnit.Value.GetValueOrDefault(0);
                }//get
            }// decimal InputAmountInMinimalUnit

        /// <summary>
        /// Строка для свойства "Символ обозначения валюты"
        /// </summary>
        private StringWrapper cashSymbol;

        StringWrapper CashSymbol
            {
            get
                {
                // Only null is replaced here; a wrapper holding a null string is kept, so
                // InputCashSymbol may return null.
                if ( cashSymbol == null )
                    { 
                    cashSymbol = new StringWrapper();
                    }//if ( cashSymbol == null )
                return cashSymbol;
                }//get

            set
                { 
                cashSymbol = value; 
                }//set
            } // StringWrapper CashSymbol

        /// <summary>
        /// Получает символ кода валюты из фазы.
        /// </summary>
        /// <value>Символ кода валюты из фазы.</value>
        public string InputCashSymbol
            {
            get
                {
                return this.CashSymbol.Value; 
                }//get
            }// string InputCashSymbol

        /// <summary>
        /// Идентификатор документа, из которого нажали кнопку "Выписка перевода"
        /// </summary>
        /// <value>Идентификатор документа.</value>
        public NumberWrapper SourceDocID
            {
            set
                {
                this.sourseDocID = value; 
                }
            get
                { 
                // A null-valued id is normalised to 0, and SourceDocumentID then treats 0 as "not
                // given".
                if (this.sourseDocID == null || ! this.sourseDocID.Value.HasValue )
                    this.sourseDocID = new NumberWrapper(0);

                return this.sourseDocID;
                } // get
            } // NumberWrapper SourceDocID

        /// <summary>
        /// Идентификатор документа, который необходимо выводить в карточку документа
        /// </summary>
        /// <value>Идентификатор документа.</value>
        NumberWrapper sourseDocID;
        public decimal SourceDocumentID
            {
            get
                {
                if ( this.SourceDocID.Value == 0 ||
                     this.SourceDocID.Value == null 
                     )
                    {
                    if ( base.ScriptState.OperationDocuments.Count > 0 )
                        {
                        // The id found from the document is stored back into SourceDocID, so the
                        // fallback runs only until a non-zero value is cached.
                        this.SourceDocID.Value = base.ScriptState.OperationDocuments[0].PrimaryObjectID;  
                        }//if ( this.ScriptState.OperationDocuments.Count > 0 )
                    }//if

                return this.SourceDocID.Value.GetValueOrDefault(0);
                }//get
            } // decimal SourceDocumentID

        #endregion Параметры активности
    } // class CashDocumentActivity
} // namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
