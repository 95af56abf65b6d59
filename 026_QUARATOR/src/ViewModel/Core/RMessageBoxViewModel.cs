/*
 * View model of the message box phase. The MessageBoxButton mode decides the button captions,
 * whether the second button shows and which icon is visible. Its setter raises change
 * notifications for all five derived properties. The OK command records OK, or Yes in YesNo mode,
 * into the PressedButton wrapper supplied by the activity. The close command records No in YesNo
 * mode and adds USER_BREAK when TerminateIfNo is set. Both commands first clear the script's error
 * collection.
 */
using System;
using System.Windows;
using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.ViewModel.Core
{
    public class RMessageBoxViewModel : RBaseEditablePhaseViewModel
    {
        public RMessageBoxViewModel(IActivity activity)
            : base(activity)
        {
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // Writes the message text to the script's debug output when the view model
            // initializes.
            ScriptState.PutDebugMessage("Текст сообщения: " + Message);
        }

        public string Message
        {
            get { return m_sMessage; }

            set
            {
                m_sMessage = value;
                RaisePropertyChanged(() => Message);
            }
        }

        /// <summary>
        /// Set by the activity; when true, closing the box adds USER_BREAK to the script errors.
        /// </summary>
        internal Boolean TerminateIfNo { get; set; }
        private String m_sMessage;
        private QUARATOR.Core.NumberWrapper m_PressedButton;
        private System.Windows.MessageBoxButton m_MessageBoxButton;

        internal QUARATOR.Core.NumberWrapper PressedButton
        {
            get { return m_PressedButton; }

            set { m_PressedButton = value; }
        }

        /// <summary>
        /// The derived button and icon properties have no setters, so these notifications are what
        /// refresh their bindings when the mode changes.
        /// </summary>
        internal MessageBoxButton MessageBoxButton
        {
            get { return m_MessageBoxButton; }
            set
            {
                m_MessageBoxButton = value;

                RaisePropertyChanged(() => FirstButtonText);
                RaisePropertyChanged(() => SecondButtonText);
                RaisePropertyChanged(() => SecondButtonVisibility);
                RaisePropertyChanged(() => FirstIconVisibility);
                RaisePropertyChanged(() => SecondIconVisibility);
            }
        }

        /// <summary>
        /// YesNo mode shows Да and Нет; every other mode shows a single Ok button with an empty
        /// second caption.
        /// </summary>
        public string FirstButtonText
        {
            get
            {
                if (MessageBoxButton == MessageBoxButton.YesNo)
                {
                    return "Да";
                }
                else
                {
                    return "Ok";
                }
            }
        }
        public string SecondButtonText
        {
            get
            {
                if (MessageBoxButton == MessageBoxButton.YesNo)
                {
                    return "Нет";
                }
                else
                {
                    return string.Empty;
                }
            }
        }


        public Visibility SecondButtonVisibility
        {
            get
            {
                if (MessageBoxButton == MessageBoxButton.YesNo)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// The first icon shows only in OK mode and the second only in YesNo mode. Any other mode
        /// shows neither.
        /// </summary>
        public Visibility FirstIconVisibility
        {
            get
            {
                if (MessageBoxButton == MessageBoxButton.OK)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }
        public Visibility SecondIconVisibility
        {
            get
            {
                if (MessageBoxButton == MessageBoxButton.YesNo)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        protected override void OnOkCommand()
        {
            if (ScriptState != null)
            {
                // All earlier errors are discarded before the answer is recorded.
                ScriptState.ErrorCollection.Clear();
            }

            // WPF MessageBoxResult values are OK = 1, Yes = 6 and No = 7. OK mode stores 1 and
            // YesNo mode stores 6, while other modes leave PressedButton unchanged.
            if (MessageBoxButton == MessageBoxButton.OK)
            {
                PressedButton.Value = Convert.ToDecimal(MessageBoxResult.OK);
            }
            else if (MessageBoxButton == MessageBoxButton.YesNo)
            {
                PressedButton.Value = Convert.ToDecimal(MessageBoxResult.Yes);
            }

            base.OnOkCommand();
        }
        protected override void OnCloseCommand()
        {
            if (ScriptState != null)
            {
                ScriptState.ErrorCollection.Clear();
            }

            if (TerminateIfNo)
            {
                // Because the collection was just cleared, USER_BREAK is the only error present at
                // this point.
                ScriptState.ErrorCollection.Add(RError.USER_BREAK);
            }
            // In OK mode closing leaves PressedButton at its previous value; in YesNo mode it
            // becomes 7.
            if (MessageBoxButton == MessageBoxButton.YesNo)
            {
                PressedButton.Value = Convert.ToDecimal(MessageBoxResult.No);
            }
            base.OnCloseCommand();
        }
    }
}
