/*
 * Account card activity. AccountID holds one or more comma-separated account ids, and OnGetView
 * parses them into a list of decimals for RAccountCardView. OnGetViewModel throws when no id is
 * given. OnFinallyStarted calls ShowAccount(null) on the view stored in _view, so OnGetView must
 * have run before it.
 */
using System;
using System.Collections.Generic;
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
    /// Работа карточкой счета (N67).
    /// </summary>
    public class RAccountCardActivity : RBasePhaseActivity
    {
        #region Работа с параметра RWS активности

        /// <summary>
        /// Идентификатор счёта.
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдСчета")]
        public StringWrapper AccountID 
        {
            get
            {
                // Creates an empty wrapper on first read, so the getter never returns null, though
                // its Value may still be null.
                if (this._accountID == null) {
                    this._accountID = new StringWrapper();
                }
                return this._accountID;
            }
            set
            {
                this._accountID = value;
            }
        }

        #endregion

        #region Работа с модулями активности

        /// <summary>
        /// Модуль представления
        /// </summary>
        public RAccountCardView _view;

        #endregion

        #region Свойства
         
        /// <summary>
        /// Backing field for AccountID. It stays null until the getter or setter sets it.
        /// </summary>
        private StringWrapper _accountID;

        #endregion 

        #region Инициализация активности

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState">Интерфейс процессинга</param>
        public RAccountCardActivity(IScriptState scriptState)
            : base(scriptState)
        { }

        /// <summary>
        /// Получение модели преставления активности
        /// </summary>
        /// <returns></returns>
        protected override IView OnGetView()
        {
            try
            {
                // pr_getAccounts runs here, so a malformed id string surfaces as an exception
                // while the view is being created.
                this._view = new RAccountCardView(this.pr_getAccounts(), this);
            }
            catch (RGeneralException e)
            {
                // RGeneralException is passed on to the caller. Other exception types also
                // propagate, since nothing else catches them.
                throw e;
            }            
            return this._view;
        }

        /// <summary>
        /// Получение модели представления
        /// </summary>
        /// <returns></returns>
        protected override IViewModel OnGetViewModel()
        {
            // The getter never returns null, so the real test is whether a value was supplied.
            if (AccountID != null && AccountID.Value != null) {                
                return new RAccountCardViewModelStub(this);                
            }
            // Without an account id the activity cannot get a view model; the message names the
            // N67ACNC field.
            throw new RGeneralException("Не задан идентификатор счета (N67ACNC)");
        }

        protected override void OnFinallyStarted()
        {
            //Вызов для первоначального отображения карточки счета
            this._view.ShowAccount(null);
            // ShowAccount runs before the base method completes start-up.
            base.OnFinallyStarted();
        }

        #endregion

        #region Вспомогательные методы

        /// <summary>
        /// Выделение всетвенного представления параметров
        /// </summary>
        /// <returns></returns>
        private List<decimal> pr_getAccounts()
        {
            // Results keep the order of the input string.
            List<decimal> payBasisList = new List<decimal>();
            string item = this.AccountID.Value;
            // The string is split on commas and empty entries are dropped, so ",12,,15," gives
            // "12" and "15".
            string[] items = item.Split((",").ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            for (int z = 0; z < items.Length; z++)
            {
                // Only adjacent duplicates are skipped, and they are compared as text. "5,5,7,5"
                // gives 5, 7, 5, while "5,05" gives 5 twice because the strings differ.
                if (z == 0)
                    payBasisList.Add(Convert.ToDecimal(items[z]));
                else
                    if (!string.Equals(items[z], items[z - 1]))
                    {
                        // Convert.ToDecimal uses the current culture and throws on non-numeric
                        // text such as "12a".
                        payBasisList.Add(Convert.ToDecimal(items[z]));
                    }
            }
            return payBasisList;
        }

        #endregion
    }
}
