using QUARATOR.Activity.Core;
using QUARATOR.CardFile.DALDAVEL.Applications.ViewModels;
using QUARATOR.Common;
using QUARATOR.CardFile.Presentation;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Framework.Presentation.MetaData;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.CardFile.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Opens acceptance entry for an account's card file, taking the account and operating day as
    /// parameters.
    /// </summary>
    public class CardFileAcceptActivity : RBasePhaseActivity
    {
        #region Конструкторы

        public CardFileAcceptActivity(IScriptState scriptState)
            : base(scriptState)
        {

        }
        #endregion
        #region Перегрузки
        protected override IView OnGetView()
        {
            return new CardFileAcceptView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new CardFileAcceptViewModel(this);
        }
        #endregion

        /// <summary>
        /// The field is public, so it can be set to null directly; the getter then puts back a
        /// wrapper holding 0.
        /// </summary>
        public NumberWrapper objAccountID;

        private DateWrapper objOperDate;

        /// <summary>
        /// Счет
        /// </summary>
        public NumberWrapper AccountID
        {
            get
            {
                // Lazy default of 0 keeps callers from getting a null wrapper.
                if (objAccountID == null)
                {
                    objAccountID = new NumberWrapper(0);
                }
                return objAccountID;
            }
            set { objAccountID = value; }
        }

        /// <summary>
        /// Дата операционного дня по счету
        /// </summary>
        public DateWrapper OperDate
        {
            get
            {
                if (objOperDate == null)
                {
                    objOperDate = new DateWrapper();
                }
                return objOperDate;
            }
            set { objOperDate = value; }
        }

        /// <summary>
        /// Получает или задает количество дней, для предварительного уведомления об исчерпании срока действия акцепта.
        /// Перед истечением срока действия акцепта необходимо уведомить пользователя. Это нужно делать за определенное количество дней от истечения срока.
        /// </summary>
        public NumberWrapper WarningAcceptEnabledDateDayCount { get; set; }
    }
}
