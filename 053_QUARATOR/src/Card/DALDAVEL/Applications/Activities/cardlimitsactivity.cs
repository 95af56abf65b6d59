using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.BankOperation;
using System.Windows.Threading;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Core;
using QUARATOR.CoreActivities;
using QUARATOR.CardNET.DALDAVEL.Application.ViewModel;
using QUARATOR.Card.DALDAVEL.Presentation;
using QUARATOR.Card.DALDAVEL.Applications.ViewModels;
using QUARATOR.CardNET.DALDAVEL.Application;
using QUARATOR.Card.DALDAVEL;
using QUARATOR.Business.Card;
using QUARATOR.Business.Core;

namespace QUARATOR.Card.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Активити окна лимитов по карте
    /// </summary>
    public class CardLimitsActivity : RBasePhaseActivity
    {

        /// <summary>
        /// The constructor only passes the script state on; the view and view model are created
        /// later through the two overrides below.
        /// </summary>
        public CardLimitsActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// ИД карточки
        /// </summary>
        [ActivityParameterAttribute(AlternativeName = "ИДКарты")]
        public NumberWrapper CardId { get; set; }  // ввели id карточки


        /// <summary>
        /// Создает обьект View
        /// </summary>
        protected override IView OnGetView()
        {
            return new CardLimitsView();
        }

        /// <summary>
        /// Создает обьект ViewModel, определенный для данной проекции
        /// </summary>
        protected override IViewModel OnGetViewModel()
        {
            // The view model is given the activity itself, not copies of its parameters such as
            // CardId.
            return new CardLimitsViewModel(this);
        }

      

     

    }
}
