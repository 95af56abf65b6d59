/*
 * Runs a reversal phase that shows RReversalView backed by RReversalViewModel, which receives this
 * activity. The view model is built only when S01MessageId carries a value; otherwise it throws
 * RGeneralException, so the phase cannot open without the original transaction identifier.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Card.DALDAVEL.Application.ViewModels;
using QUARATOR.Card.DALDAVEL.Views;
using QUARATOR.Client.DALDAVEL;
using QUARATOR.Client.DALDAVEL.STRF;
using QUARATOR.Common;
using QUARATOR.Common.Helpers;
using QUARATOR.Common.Output;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Card.DALDAVEL.Application.Activities
{
    public class RReversalActivity : RBasePhaseActivity
    {
        #region Параметры
        [ActivityParameter(AlternativeName = "ИдОригинальнойТранзакции")]
        public NumberWrapper S01MessageId { get; set; }
        #endregion Параметры

        #region Методы

        public RReversalActivity(IScriptState scriptState) : base(scriptState)
        {

        }
        #endregion Методы

        #region Overrides
        bool b_modeOfWorkDetermined;
        ModeOfWork u_modeOfWork;
        QUARATOR.Core.NumberWrapper modeOfWork;

        [ActivityParameter(AlternativeName = "ModeOfWork")]
        public NumberWrapper ModeOfWork
        {
            // The first read creates and keeps a wrapper holding 2, and a null assigned through
            // the setter is replaced by 2 on the next read.
            get { if (this.modeOfWork == null) { this.modeOfWork = new QUARATOR.Core.NumberWrapper(2); } return this.modeOfWork; }
            set { this.modeOfWork = value; }
        }
        protected override QUARATOR.View.Core.IView OnGetView()
        {
            return new RReversalView();
        }

        protected override IViewModel OnGetViewModel()
        {
            // Both the wrapper and its inner Value must be non-null; an empty wrapper falls
            // through to the throw.
            if (this.S01MessageId != null && this.S01MessageId.Value != null)
            {
                return new RReversalViewModel(this);
            }
            throw new RGeneralException("Не указан идентификатор оригинального сообщения (S01STRF)");
        }

        #endregion Overrides
    }
}
