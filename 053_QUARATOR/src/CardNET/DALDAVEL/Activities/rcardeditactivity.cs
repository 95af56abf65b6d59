/*
 * Opens the card edit view with a stub view model, taking the card id and work mode as named
 * activity parameters. Both parameters are created empty on first read, so their getters never
 * return null. The constructor accepts a script state with at most one operation document; with
 * more, it records an error keyed by the operation id and terminates.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Business.Card;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.BankOperation;
using QUARATOR.CardNET.DALDAVEL.Application.Presentation;
using QUARATOR.CardNET.DALDAVEL.Application.ViewModel;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.CardNET.DALDAVEL.Application;

namespace QUARATOR.CardNET.DALDAVEL.Activities
{
    /// <summary>
    /// Активити для редактирования данных о карте
    /// </summary>
    public class RCardEditActivity : RBasePhaseActivity
    {
        private NumberWrapper _cardID;
        private NumberWrapper _WorkMode;

        /// <summary>
        /// ИД карточки
        /// </summary>
        [ActivityParameterAttribute (AlternativeName = "CardID")]
        public NumberWrapper CardID  // ввели номер карты
        {
            get
            {
                // Created lazily, so a read before the parameter is set gives an empty wrapper;
                // assigning null just makes the next read create a fresh one.
                if (_cardID == null)
                {
                    _cardID = new NumberWrapper();
                }
                return _cardID;
            }
            set
            {
                _cardID = value;
            }
        }

        /// <summary>
        /// MODE
        /// </summary>
        [ActivityParameterAttribute(AlternativeName = "WorkMode")]
        public NumberWrapper WorkMode
        {
            get
            {
                // Same lazy rule as CardID: an unset or null work mode reads back as a new empty
                // wrapper.
                if (_WorkMode == null)
                {
                    _WorkMode = new NumberWrapper();
                }
                return _WorkMode;
            }
            set
            {
                _WorkMode = value;
            }
        }

        public RCardEditActivity(IScriptState scriptState)
            : base(scriptState)
        {
            // Zero or one document passes; with two or more, an OPERDOC004 error carrying the
            // operation id is added and Terminate is called from within the constructor.
            if (ScriptState.OperationDocuments.Count > 1)
            {
                ScriptState.AddError("OPERDOC004", ScriptState.OPID.ToString());
                Terminate();
            }
        }

        /// <summary>
        /// Инициализация View
        /// </summary>
        /// <returns></returns>
        protected override IView OnGetView()
        {
            return new CardEditView();
        }
        /// <summary>
        /// Инициализация модели
        /// </summary>
        /// <returns></returns>
        protected override IViewModel OnGetViewModel()
        {
            return new RCardEditViewModelStub(this);
        }
    }
}
