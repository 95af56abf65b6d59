using System.Linq.Expressions;
using QUARATOR.Activity.Core;
using QUARATOR.Card.DALDAVEL.Application.ViewModels;
using QUARATOR.Card.DALDAVEL.Views;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Card.DALDAVEL.Application.Activities
{
    /// <summary>
    /// Этап чтения карты Mifare
    /// </summary>
    internal class RReadingCardMifareActivity : RBasePhaseActivity
    {
        #region Свойства
        /// <summary>
        /// Идентификатор карты
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдКарты")]
        public StringWrapper CardID
        {
            get
            {
                if (this.objCardID == null)
                    this.objCardID = new StringWrapper();
                return this.objCardID;
            }
            set
            {
                this.objCardID = value;
            }
        }
        private StringWrapper objCardID;
        #endregion//Свойства

        #region Конструкторы

        public RReadingCardMifareActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        #endregion//Конструкторы

        #region Методы

        protected override QUARATOR.View.Core.IView OnGetView()
        {
            return new RReadingCardMifareView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new RReadingCardMifareViewModel(this);
        }
        #endregion//Методы
    }
}
