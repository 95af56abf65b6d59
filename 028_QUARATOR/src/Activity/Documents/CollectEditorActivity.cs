/*
 * Prepares the collection-document editor by reading these script parameters with defaults: the
 * collection ID, edit mode, debtor type, debtor, arrested account and exchange-rate group. They
 * are passed to CollectEditorViewModel, which CollectEditorWindow displays. A parameter counts
 * only when its wrapper exists and is not null. Otherwise the ID and exchange-rate group are 0,
 * the mode is view and the debtor values are null. The arrested account is fetched through the
 * business object factory and loaded. It is replaced by null if loading throws RGeneralException
 * or the account has no name.
 */
using System;
using QUARATOR.Business.Document;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Legal;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Payment.Services;
using QUARATOR.View.Operations;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Documents;
using QUARATOR.View.Documents;
using QUARATOR.View.Core;

namespace QUARATOR.Activity.Documents
{
    /// <summary>
    /// Действие редактирования документа Везыскания
    /// </summary>
    public class CollectEditorActivity : RBasePhaseActivity
    {
        #region Конструкторы
        /// <summary>
        /// Конструктор
        /// </summary>
        public CollectEditorActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }
        #endregion

        #region Параметры
        /// <summary>
        /// Группа курсовых ставок
        /// </summary>
        [ActivityParameter(AlternativeName = "ГруппаКурсовыхСтавок")]
        public NumberWrapper ExchangeRateID { get; set; }

        /// <summary>
        /// Идентификатор вазыскания
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдентификаторВзыскания")]
        public NumberWrapper CollectID { get; set; }

        /// <summary>
        /// РежимРедактирования
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимРедактирования")]
        public NumberWrapper EditMode { get; set; }

        /// <summary>
        /// Вид должника
        /// </summary>
        [ActivityParameter(AlternativeName = "ТипДолжника")]
        public NumberWrapper DebtorTypeID { get; set; }

        /// <summary>
        /// Идентификатор должника
        /// </summary>
        [ActivityParameter(AlternativeName = "ИДДолжника")]
        public NumberWrapper DebtorID { get; set; }

        /// <summary>
        /// Идентификатор арестованного счета
        /// </summary>
        [ActivityParameter(AlternativeName = "ИДАрестованногоСчета")]
        public NumberWrapper DebtorAccountID { get; set; }
   
        #endregion

        #region Методы

        #region Инициализация
        /// <summary>
        /// Создание View
        /// </summary>
        /// <returns>View</returns>
        protected override IView OnGetView()
        {
            return new CollectEditorWindow();
        }

        protected override IViewModel OnGetViewModel()
        {
            decimal collectID = 0;
            decimal? debtorTypeID = null;
            IAccount debtorAccount=null;
            decimal? debtorID = null;
            // 0 stands for no exchange-rate group being passed.
            long exchangeRateID = 0;
            if (CollectID!=null && !CollectID.IsNull)
                collectID = (decimal)CollectID.Value;

            // Without a mode parameter the editor opens for viewing; a passed value is converted
            // to int and cast to ViewModelEditMode unchanged.
            ViewModelEditMode WorkingMode = ViewModelEditMode.View;
            if (EditMode!=null && !EditMode.IsNull)
                WorkingMode = (ViewModelEditMode)Convert.ToInt32(EditMode.Value);

            if (DebtorTypeID!=null && !DebtorTypeID.IsNull)
                debtorTypeID = Convert.ToDecimal(DebtorTypeID.Value);

            if (DebtorID!=null && !DebtorID.IsNull)
                debtorID = (decimal?)DebtorID.Value;

            if (DebtorAccountID != null && !DebtorAccountID.IsNull)
            {
                try
                {
                    debtorAccount= RBusinessObjectFactory.Current.GetObject<RAccount>((decimal)DebtorAccountID.Value);
                    // The account must be loaded before its Name can be checked, and an empty or
                    // null name makes the editor treat the account as absent.
                    debtorAccount.Load();
                    if (string.IsNullOrEmpty(debtorAccount.Name))
                        debtorAccount = null;
                }
                catch (RGeneralException)
                {
                    // RGeneralException from fetching or loading only drops the account; other
                    // exception types are not caught here.
                    debtorAccount = null;
                }
            }

            // Convert.ToInt64 rounds a fractional value to the nearest integer with ties to even,
            // e.g. 3.5 becomes 4 and 2.5 becomes 2, and throws OverflowException outside the long
            // range.
            if (ExchangeRateID != null && !ExchangeRateID.IsNull)
                exchangeRateID = Convert.ToInt64(ExchangeRateID.Value);

            // The account passed is either loaded with a name or null, never an object whose
            // loading failed.
            return new CollectEditorViewModel(this, collectID, WorkingMode, debtorTypeID, debtorAccount, debtorID, exchangeRateID);
        }

        #endregion

        #endregion
    }
}
