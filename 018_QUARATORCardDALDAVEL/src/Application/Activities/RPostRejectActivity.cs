using QUARATOR.Activity.Core;
using QUARATOR.Card.DALDAVEL.Application.ViewModels;
using QUARATOR.Card.DALDAVEL.Views;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Card.DALDAVEL.Application.Activities
{
    /// <summary>
    /// Creation of a repeated message on an accepted reject of a card transaction: the reject is the
    /// operation's document, the original message is a parameter.
    /// </summary>
    public class RPostRejectActivity : RBasePhaseActivity
    {
        [ActivityParameter(AlternativeName = "ИдОригинальнойТранзакции")]
        public NumberWrapper S01MessageId { get; set; }

        public RPostRejectActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        protected override IView OnGetView()
        {
            return new RPostRejectView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new RPostRejectViewModel(this);
        }
    }
}
