using System;
using QUARATOR.Activity.Core;
using QUARATOR.Card.DALDAVEL.Application.ViewModels;
using QUARATOR.Card.DALDAVEL.Presentation;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Card.DALDAVEL.Application.Activities
{
    /// <summary>
    /// Предоставляет возможность назначения транзитной страны для транзакций.
    /// </summary>
    class SetTranzCountryActivity : RBasePhaseActivity
    {

        /// <summary>
        /// Дата, начиная с которой транзакции попадают в выборку.
        /// </summary>
        [ActivityParameter(AlternativeName = "FromDate")]
        public StringWrapper p_FromDate { get; set; }

        /// <summary>
        /// Дата, по которую транзакции попадают в выборку.
        /// </summary>
        [ActivityParameter(AlternativeName = "ToDate")]
        public StringWrapper p_ToDate { get; set; }

        /// <summary>
        /// Дополнительные условия выборки.
        /// </summary>
        [ActivityParameter(AlternativeName = "Flags")]
        public StringWrapper p_Flags { get; set; }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState">Состояние выполнения скрипта операции</param>
        public SetTranzCountryActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        #region RBasePhaseActivity
        /// <summary>
        /// Возвращает модель представления
        /// </summary>
        protected override IViewModel OnGetViewModel()
        {
            // Each call builds a new view model over this activity; the date and flag parameters
            // are left as raw strings, so any parsing or null handling happens in the view model.
            return new SetTranzCountryViewModel(this);
        }

        /// <summary>
        /// Возвращает представление
        /// </summary>
        protected override QUARATOR.View.Core.IView OnGetView()
        {
            // A new view on each call, paired with the view model above.
            return new SetTranzCountryView();
        }
        #endregion
    }


}
