#pragma warning disable 1591

namespace QUARATOR.TypeManager.DALDAVEL.Applications.Activities
{
    // BCL using
    using System;

    // QUARATOR Activity using
    using QUARATOR.Activity.Core;

    // QUARATOR using
    using QUARATOR.Core;

    // QUARATOR UI using
    using QUARATOR.ViewModel.Core;
    using QUARATOR.View.Core;
    using QUARATOR.BankOperation.Core.ViewModels;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.TypeManager.DALDAVEL.Applications.ViewModels;
    using QUARATOR.TypeManager.DALDAVEL.Applications.Views;
    using QUARATOR.Business.BankOperation;

    /// <summary>
    /// Описание действия. 
    /// </summary>    
    class ValueIndikatorOfRatingCorAccountActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Конструктор действия.
        /// </summary>
        /// <param name="scriptState">Состояние последовательности.</param>
        public ValueIndikatorOfRatingCorAccountActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// Метод, возвращающий представление вида расчета.
        /// </summary>
        /// <returns>Модель представления.</returns>
        protected override IViewModel OnGetViewModel()
        {
            return new ValueIndikatorOfRatingCorAccountViewModel(this);
        }

        /// <summary>
        /// Метод, возвращающий представление для действия.
        /// </summary>
        /// <returns>Представление.</returns>
        protected override IView OnGetView()
        {                       
            return new ValueIndikatorOfRatingCorAccountView();
        }

        /// <summary>
        /// счет
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдентификаторCчета")]
        public NumberWrapper ACNC { get; set; }

        /// <summary>
        /// Режим работы
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимРаботы")]
        public NumberWrapper Mode { get; set; }

        private NumberWrapper objTypicalOperDocID;        
        /// <summary>
        /// Becomes true after the first set, from which point the stored value wins over the
        /// operation documents.
        /// </summary>
        private Boolean setflag = false;

        /// <summary>
        /// мой идентификатор документа
        /// </summary>
        private decimal? _docid;

        /// <summary> /// Идентификатор объекта /// </summary>
        public decimal? PrimaryObjectID
        {
            get 
            {
                // Until it is set, the value comes from the first operation document, which must
                // be an IDraftOperationDocument or the cast throws; with no documents it is null.
                // Once set, even to null, the stored value is returned.
                return setflag ? _docid : this.ScriptState.OperationDocuments.Count == 0? default(decimal?) :
                    ((IDraftOperationDocument)ScriptState.OperationDocuments[0]).PrimaryObjectID; 
            }
            set 
            {
                setflag = true;
                _docid = value; 
            }
        }

    }    
}
