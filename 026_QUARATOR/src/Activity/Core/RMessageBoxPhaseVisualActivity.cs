/*
 * Shows a message box as a script phase. The script parameters title, text, button mode and
 * terminate-if-no are copied into an RMessageBoxViewModel, and the PressedButton wrapper is handed
 * to it so the view model can set its Value. MessageView displays the message normally. When the
 * script hides the user interface, the base view is used instead and the OK command is executed as
 * soon as the phase has started, so the phase completes without user input.
 */
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using System;
using System.Windows;
using QUARATOR.View.Core;
using QUARATOR.Protocol.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Common;


namespace QUARATOR.Activity.Core
{
    public class RMessageBoxPhaseVisualActivity : RBasePhaseActivity
    {
        [QUARATOR.Activity.Core.ActivityParameter(AlternativeName = "Заголовок")]
        public QUARATOR.Core.StringWrapper Title
        {
            get
            {
                return m_Title;
            }
            set
            {
                m_Title = value;
            }
        }
        private QUARATOR.Core.StringWrapper m_Title;

        [QUARATOR.Activity.Core.ActivityParameter(AlternativeName = "Текст")]
        public QUARATOR.Core.StringWrapper Message
        {
            get
            {
                return m_Message;
            }
            set
            {
                m_Message = value;
            }
        }
        private QUARATOR.Core.StringWrapper m_Message;

        [QUARATOR.Activity.Core.ActivityParameter(AlternativeName = "ПрерватьЕслиНЕТ")]
        public QUARATOR.Core.BoolWrapper TerminateIfNo
        {
            get
            {
                return m_TerminateIfNo;
            }
            set
            {
                m_TerminateIfNo = value;
            }
        }
        private QUARATOR.Core.BoolWrapper m_TerminateIfNo;

        [QUARATOR.Activity.Core.ActivityParameter(AlternativeName = "КодКнопки")]
        public QUARATOR.Core.NumberWrapper PressedButton
        {
            get
            {
                return m_PressedButton;
            }
            set
            {
                m_PressedButton = value;
            }
        }
        private QUARATOR.Core.NumberWrapper m_PressedButton;

        [QUARATOR.Activity.Core.ActivityParameter(AlternativeName = "Режим")]
        public QUARATOR.Core.NumberWrapper MessageBoxButtons
        {
            get
            {
                return m_MessageBoxButtons;
            }
            set
            {
                m_MessageBoxButtons = value;
            }
        }
        private QUARATOR.Core.NumberWrapper m_MessageBoxButtons;

        protected override void OnFinallyStarted()
        {
            // With the UI hidden, executing OkCommand answers the box automatically. In YesNo mode
            // the view model records Yes for this.
            if (ScriptState.IsHideUserInterface)
            {
                var vm = ViewModel as RBaseEditableViewModel;
                if (vm != null) vm.OkCommand.Execute(null);
            }
            base.OnFinallyStarted();
        }

        protected override IView OnGetView()
        {
            IView result = null;

            // Uses the same hidden-UI check as OnFinallyStarted, so a hidden run never creates a
            // MessageView.
            if (ScriptState.IsHideUserInterface)
            {
                result = base.OnGetView();
            }
            else
            {
                result = new MessageView();
            }
            return result;
        }

        protected override IViewModel OnGetViewModel()
        {
            RMessageBoxViewModel viewModel = new RMessageBoxViewModel(this);
            if (viewModel != null)
            {
                // Title is copied only when supplied; otherwise the view model keeps whatever
                // title it already has.
                if (Title != null && !Title.IsNull)
                {
                    viewModel.Title = Title.Value;
                }

                // Message is not null-checked here; the constructor gives it an empty string so an
                // omitted Текст still works.
                viewModel.Message = Message.Value;
                viewModel.PressedButton = PressedButton;
                // Defaults to not terminating; only a supplied ПрерватьЕслиНЕТ value overrides it.
                viewModel.TerminateIfNo = false;

                if (TerminateIfNo != null && !TerminateIfNo.IsNull)
                {
                    viewModel.TerminateIfNo = TerminateIfNo.Value.Value;
                }
                int iMessageBoxButtons = 0;

                if (!MessageBoxButtons.IsNull)
                {
                    iMessageBoxButtons = Convert.ToInt32(MessageBoxButtons.Value);
                }

                // WPF's MessageBoxButton values are OK = 0 and YesNo = 4. Режим 4 gives Yes/No
                // buttons, while 0 or any other number, such as 1 or 3, falls back to a single OK
                // button.
                switch (iMessageBoxButtons)
                {
                    case (int)MessageBoxButton.OK:
                        viewModel.MessageBoxButton = MessageBoxButton.OK;
                        break;
                    case (int)MessageBoxButton.YesNo:
                        viewModel.MessageBoxButton = MessageBoxButton.YesNo;
                        break;
                    default:
                        viewModel.MessageBoxButton = MessageBoxButton.OK;
                        break;
                }
            }
            return viewModel;
        }
		
		/// <summary>
		/// Defaults keep Message, MessageBoxButtons and PressedButton non-null when the script
		/// omits them. PressedButton reads 0 until a button is handled.
		/// </summary>
		public RMessageBoxPhaseVisualActivity(IScriptState scriptState) : base(scriptState)
        {
            Message = new StringWrapper(string.Empty);
            MessageBoxButtons = new NumberWrapper(0);
            PressedButton = new NumberWrapper(0);
        }
    }
}
