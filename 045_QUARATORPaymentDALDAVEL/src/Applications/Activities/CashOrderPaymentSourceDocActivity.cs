using System;
using System.Linq;

using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;
using QUARATOR.Payment.DALDAVEL.Applications.Activities;
using QUARATOR.Activity.Core;
using QUARATOR.Payment.DALDAVEL.Presentation;

namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
    {
    /// <summary>
    /// Активность, для фазы ввода данных для операции поиска перевода
    /// </summary>
    public class CashOrderPaymentSourceDocActivity : RBasePhaseActivity
        {
        #region Конструктор

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState">Экземпляр интерфейса скрипта состояния операции</param>
        public CashOrderPaymentSourceDocActivity( IScriptState scriptState )
        : base(scriptState)
            {
            }// CashOrderPaymentSourceDocActivity( IScriptState scriptState )

        #endregion Конструктор

        #region Методы базового класса
        /// <summary>
        /// 
        /// Создает соответствующую модель связывания для вида <see cref="QUARATOR.Payment.DALDAVEL.Applications.Activities.CashOrderPaymentSourceDocActivity"/>.
        /// 
        /// </summary>
        /// <returns>Новая модель вида для связывания.</returns>
        protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
            {
            return new CashOrderPaymentSourceDocViewModel( this );
            }// protected override IViewModel OnGetViewModel()
        /// <summary>
        /// Получить View для данной активности. View является окном отображения данных 
        /// и интерфейсом для взаимодействия с пользователем.
        /// Метод вызывается фреймворком при необходимости использования View. 
        /// В любой фазе может использоваться несколько разных активностей и активность выбирает View.
        /// </summary>
        /// <returns>View, используемый для данной активности или null, если View не требуется.</returns>
        protected override QUARATOR.View.Core.IView OnGetView()
            {
            return new CashOrderPaymentSourceDocView();
            }// GetView()
        #endregion Методы базового класса

        #region Параметры активности

        /// <summary>
        /// Объект редактирования режима вкладки "Операционный день"
        /// </summary>
        private NumberWrapper objWorkMode;
        NumberWrapper WorkModeID
            {
            get
                {
                // Only null is replaced, so a null-valued wrapper makes WorkMode throw.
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
        /// отмена операции, удаление клиента).
        /// </summary>
        public WorkModeType WorkMode
            {
            get
                {
                // The mode is exposed for the view model. This activity runs no start-time checks
                // against it.
                return (WorkModeType)WorkModeID.Value.Value; 
                }//get
            } // WorkModeType WorkMode

        /// <summary>
        /// Вычисление идентификатора для редактирования документа, с ранее введёнными параметрами операции,
        /// если таковой был задан
        /// </summary>
        /// <value>Идентификатор документа.</value>
        public Nullable<decimal> OperationDocumentID
            {
            // There is no explicit id parameter. The first document is the only source, and extra
            // documents are ignored.
            get
                {
                // Если идентификатор документа задан таким образом, 
                // то вернем идентификатор из первого объекта операционного документа
                if ( this.ScriptState.OperationDocuments.Count < 1 )
                    {
                    // With no documents this returns null, which presumably means no previous
                    // document to edit.
                    return null;
                    }//if ( this.ScriptState.OperationDocuments.Count < 1)
                return this.ScriptState.OperationDocuments[0].PrimaryObjectID;
                }//get
            } // Nullable<decimal> OperationDocumentID
        #endregion Параметры активности
        }// class CashOrderPaymentSourceDocActivity
    }// namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
