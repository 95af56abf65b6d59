using QUARATOR.Core.OperationEngine;
using QUARATOR.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using QUARATOR.Financial.Interface;
using QUARATOR.Financial.Data;
using QUARATOR.Indentification;
using QUARATOR.Common;
using QUARATOR.Financial.DALDAVEL.Applications.ViewModels;
using QUARATOR.Financial.DALDAVEL.Presentation;

namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// закрытие реестра в счет по которому есть защитная блокировка установленная операцией или дополнительной активностью
    /// </summary>
    internal class CurrencyReestrCloseActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Both wrappers are created on first read by their getters, so ListOperationID and
        /// OutListOperationID never return null.
        /// </summary>
        private NumberWrapper objLOID;
        private NumberWrapper objOutLOID;

        /// <summary>
        /// Ключ (ИД) реестра в счет
        /// </summary>
        [ActivityParameter(AlternativeName = "ИДРеестра")]
        public NumberWrapper ListOperationID
        {
            get
            {
                if (objLOID == null) objLOID = new NumberWrapper();
                return objLOID;
            }
            set
            {
                objLOID = value;
            }
        }

        /// <summary>
        /// Ключ (ИД) реестра в счет (возвращается)
        /// </summary>
        [ActivityParameter(AlternativeName = "LOID")]
        public NumberWrapper OutListOperationID
        {
            get
            {
                if (objOutLOID == null) objOutLOID = new NumberWrapper();
                return objOutLOID;
            }
            set
            {
                objOutLOID = value;
            }
        }

        #region Инициализация активности

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState">Интерфейс процессинга</param>
        public CurrencyReestrCloseActivity(IScriptState scriptState)
            : base(scriptState)
        { }

        /// <summary>
        /// Метод вызывается перед началом активности до Оnstart
        /// </summary>
        /// <param name="activityParameters"></param>
        protected override void OnStarting(IActivityParameters activityParameters)
        {
            (ViewModel as CurrencyReestrCloseViewModel).IsOpenReestr = false;

            // ListOperationID never returns null, so this branch always runs and copies whatever
            // Value holds, including no value.
            if (ListOperationID != null)
            {
                (ViewModel as CurrencyReestrCloseViewModel).ListOperationID = ListOperationID.Value;
            }
        }

        /// <summary>
        /// Получение модели преставления активности
        /// </summary>
        /// <returns></returns>
        protected override IView OnGetView()
        {
            return new QUARATOR.Financial.DALDAVEL.Presentation
                .CurrencyReestrCloseView();
        }

        /// <summary>
        /// Получение модели представления
        /// </summary>
        /// <returns></returns>
        protected override IViewModel OnGetViewModel()
        {
            // CurrencyReestrOpenActivity builds this same view model type; the IsOpenReestr flag
            // set in OnStarting is what tells the close and open modes apart.
            return new CurrencyReestrCloseViewModel(this);
        }

        #endregion
    }
}
