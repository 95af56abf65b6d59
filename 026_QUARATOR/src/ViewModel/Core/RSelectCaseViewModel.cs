/*
 * Holds the state and commands for the option selection screen of RSelectCasePhaseVisualActivity.
 * The activity fills up to twenty option texts, the heading and the back-button flag, then hands
 * over its PressedButton wrapper. Each option's visibility is derived from whether its text is
 * blank. The OK command accepts only an option number from 1 to 20 and writes it into that shared
 * wrapper before passing control to the base class. The back command records BACK_TO_PREV_PHASE
 * and terminates the activity when the script state's PHPV is above zero.
 */
using System;

using QUARATOR.Common;
using System.Windows;
using QUARATOR.Core;
using System.Windows.Input;
using System.Xml.Serialization;

using QUARATOR.Core.Services;
using QUARATOR.Utility;

namespace QUARATOR.ViewModel.Core
{
    /// <summary>
    /// The view-model for the case selection view.
    /// </summary>
    public class RSelectCaseViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Created lazily by BackCommand and stays null until something first reads that property,
        /// which ValidateCommands relies on.
        /// </summary>
        private RDelegateCommand m_BackCommand;

        /// <summary>
        /// The activity passed in is the one the back command terminates; the flag is stored once
        /// and read by ShowBackButton.
        /// </summary>
        public RSelectCaseViewModel(QUARATOR.Activity.Core.IActivity activity,
            bool hideBackButton)
            : base(activity)

        {
            m_HideBackButton = hideBackButton;
            // Sized 20, one slot per option: index 0 backs Message1 and index 19 backs Message20.
            m_sMessages = new string[20];
            m_sMessageVisibilities = new Visibility[20];
            // A default heading is set here so the activity can override it afterwards with a
            // non-blank GroupBoxText.
            this.GroupBoxText = "Выберите один из вариантов";
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
        }

        #region Binding properties

        private bool m_HideBackButton;
        /// <summary>
        /// Inverted form of the flag given to the constructor; it has no setter or change
        /// notification, so it is fixed for the life of the view model.
        /// </summary>
        public bool ShowBackButton
        {
            get
            {
                return !m_HideBackButton;
            }
        }

        private string m_sGroupBoxText;
        public string GroupBoxText
        {
            get
            {
                return m_sGroupBoxText;
            }
            // Raises PropertyChanged on every assignment, including the default assignment in the
            // constructor.
            set
            {
                m_sGroupBoxText = value;
                this.RaisePropertyChanged(() => this.GroupBoxText);
            }
        }

        /// <summary>
        /// Command to go back to the previous phase.
        /// </summary>
        public ICommand BackCommand
        {
            get
            {
                // Built on first access with both delegates and its button text; later reads
                // return the same instance.
                if (m_BackCommand == null)
                {
                    m_BackCommand = new RDelegateCommand(ExecuteBackCommand, CanExecuteBackCommand);
                    m_BackCommand.Text = "Назад";
                }
                return m_BackCommand;
            }
        }

        /// <summary>
        /// The back action is allowed only while ScriptState.PHPV is greater than zero; at 0 it is
        /// disabled.
        /// </summary>
        private bool CanExecuteBackCommand(object param)
        {
            return this.ScriptState.PHPV > 0;
        }

        private void ExecuteBackCommand(object param)
        {
            // The check is repeated because Execute can be called without a prior CanExecute
            // query.
            if (CanExecuteBackCommand(param))
            {
                // Earlier errors are cleared first, so BACK_TO_PREV_PHASE is the only entry in the
                // collection when the activity terminates.
                this.ScriptState.ErrorCollection.Clear();
                this.ScriptState.ErrorCollection.Add(RError.BACK_TO_PREV_PHASE);
                this.Activity.Terminate();
            }
        }

        /// <summary>
        /// Raises the System.Windows.Input.ICommand.CanExecuteChanged event for each command.
        /// </summary>
        protected override void ValidateCommands()
        {
            base.ValidateCommands();
            // Skips the back command if it has not been created yet.
            if (m_BackCommand != null)
            {
                m_BackCommand.RaiseCanExecuteChanged();
            }
        }


        #region "Вариант-1"
        /// <summary>
        /// Option text N is stored at index N minus 1; for example, Message7 reads and writes
        /// m_sMessages[6].
        /// </summary>
        private string[] m_sMessages;
        private Visibility[] m_sMessageVisibilities;

        /// <summary>
        /// Each setter notifies only its own text property, not the matching visibility property.
        /// </summary>
        public string Message1
        { get { return m_sMessages[0]; } set { m_sMessages[0] = value; RaisePropertyChanged(() => this.Message1); } }
        public string Message2
        { get { return m_sMessages[1]; } set { m_sMessages[1] = value; RaisePropertyChanged(() => this.Message2); } }
        public string Message3
        { get { return m_sMessages[2]; } set { m_sMessages[2] = value; RaisePropertyChanged(() => this.Message3); } }
        public string Message4
        { get { return m_sMessages[3]; } set { m_sMessages[3] = value; RaisePropertyChanged(() => this.Message4); } }
        public string Message5
        { get { return m_sMessages[4]; } set { m_sMessages[4] = value; RaisePropertyChanged(() => this.Message5); } }
        public string Message6
        { get { return m_sMessages[5]; } set { m_sMessages[5] = value; RaisePropertyChanged(() => this.Message6); } }
        public string Message7
        { get { return m_sMessages[6]; } set { m_sMessages[6] = value; RaisePropertyChanged(() => this.Message7); } }
        public string Message8
        { get { return m_sMessages[7]; } set { m_sMessages[7] = value; RaisePropertyChanged(() => this.Message8); } }
        public string Message9
        { get { return m_sMessages[8]; } set { m_sMessages[8] = value; RaisePropertyChanged(() => this.Message9); } }
        public string Message10
        { get { return m_sMessages[9]; } set { m_sMessages[9] = value; RaisePropertyChanged(() => this.Message10); } }

        public string Message11
        { get { return m_sMessages[10]; } set { m_sMessages[10] = value; RaisePropertyChanged(() => this.Message11); } }
        public string Message12
        { get { return m_sMessages[11]; } set { m_sMessages[11] = value; RaisePropertyChanged(() => this.Message12); } }
        public string Message13
        { get { return m_sMessages[12]; } set { m_sMessages[12] = value; RaisePropertyChanged(() => this.Message13); } }
        public string Message14
        { get { return m_sMessages[13]; } set { m_sMessages[13] = value; RaisePropertyChanged(() => this.Message14); } }
        public string Message15
        { get { return m_sMessages[14]; } set { m_sMessages[14] = value; RaisePropertyChanged(() => this.Message15); } }
        public string Message16
        { get { return m_sMessages[15]; } set { m_sMessages[15] = value; RaisePropertyChanged(() => this.Message16); } }
        public string Message17
        { get { return m_sMessages[16]; } set { m_sMessages[16] = value; RaisePropertyChanged(() => this.Message17); } }
        public string Message18
        { get { return m_sMessages[17]; } set { m_sMessages[17] = value; RaisePropertyChanged(() => this.Message18); } }
        public string Message19
        { get { return m_sMessages[18]; } set { m_sMessages[18] = value; RaisePropertyChanged(() => this.Message19); } }
        public string Message20
        { get { return m_sMessages[19]; } set { m_sMessages[19] = value; RaisePropertyChanged(() => this.Message20); } }

        /// <summary>
        /// Null, empty or whitespace-only text gives Collapsed and any other text gives Visible;
        /// for example, a Message1 of a single space yields Collapsed.
        /// </summary>
        public Visibility Message1Visibility
        { get { return string.IsNullOrWhiteSpace(Message1) ? Visibility.Collapsed : Visibility.Visible; } }
        public Visibility Message2Visibility
        { get { return string.IsNullOrWhiteSpace(Message2) ? Visibility.Collapsed : Visibility.Visible; } }
        public Visibility Message3Visibility
        { get { return string.IsNullOrWhiteSpace(Message3) ? Visibility.Collapsed : Visibility.Visible; } }
        public Visibility Message4Visibility
        { get { return string.IsNullOrWhiteSpace(Message4) ? Visibility.Collapsed : Visibility.Visible; } }
        public Visibility Message5Visibility
        { get { return string.IsNullOrWhiteSpace(Message5) ? Visibility.Collapsed : Visibility.Visible; } }
        public Visibility Message6Visibility
        { get { return string.IsNullOrWhiteSpace(Message6) ? Visibility.Collapsed : Visibility.Visible; } }
        public Visibility Message7Visibility
        { get { return string.IsNullOrWhiteSpace(Message7) ? Visibility.Collapsed : Visibility.Visible; } }
        public Visibility Message8Visibility
        { get { return string.IsNullOrWhiteSpace(Message8) ? Visibility.Collapsed : Visibility.Visible; } }
        public Visibility Message9Visibility
        { get { return string.IsNullOrWhiteSpace(Message9) ? Visibility.Collapsed : Visibility.Visible; } }
        public Visibility Message10Visibility
        { get { return string.IsNullOrWhiteSpace(Message10) ? Visibility.Collapsed : Visibility.Visible; } }

        public Visibility Message11Visibility
        { get { return string.IsNullOrWhiteSpace(Message11) ? Visibility.Collapsed : Visibility.Visible; } }
        public Visibility Message12Visibility
        { get { return string.IsNullOrWhiteSpace(Message12) ? Visibility.Collapsed : Visibility.Visible; } }
        public Visibility Message13Visibility
        { get { return string.IsNullOrWhiteSpace(Message13) ? Visibility.Collapsed : Visibility.Visible; } }
        public Visibility Message14Visibility
        { get { return string.IsNullOrWhiteSpace(Message14) ? Visibility.Collapsed : Visibility.Visible; } }
        public Visibility Message15Visibility
        { get { return string.IsNullOrWhiteSpace(Message15) ? Visibility.Collapsed : Visibility.Visible; } }
        public Visibility Message16Visibility
        { get { return string.IsNullOrWhiteSpace(Message16) ? Visibility.Collapsed : Visibility.Visible; } }
        public Visibility Message17Visibility
        { get { return string.IsNullOrWhiteSpace(Message17) ? Visibility.Collapsed : Visibility.Visible; } }
        public Visibility Message18Visibility
        { get { return string.IsNullOrWhiteSpace(Message18) ? Visibility.Collapsed : Visibility.Visible; } }
        public Visibility Message19Visibility
        { get { return string.IsNullOrWhiteSpace(Message19) ? Visibility.Collapsed : Visibility.Visible; } }
        public Visibility Message20Visibility
        { get { return string.IsNullOrWhiteSpace(Message20) ? Visibility.Collapsed : Visibility.Visible; } }
        #endregion



        /// <summary>
        /// Receives the activity's wrapper instance rather than a copy, so writes to Value land on
        /// the activity; it is null until the activity assigns it.
        /// </summary>
        private NumberWrapper m_PressedButton;
        public NumberWrapper PressedButton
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

        #endregion

        /// <summary>
        /// A null parameter or a number outside 1 to 20 disables OK; for example, "3" converts to 3
        /// and enables it, while 21 does not. A string that is not a number makes Convert.ToInt32
        /// throw.
        /// </summary>
        protected override bool OnCanOkCommand(object okCommandParam)
        {
            bool blnResult = false;
            if (okCommandParam != null)
            {
                int iVariant = Convert.ToInt32(okCommandParam);
                if (iVariant >= 1 && iVariant <= 20)
                {
                    blnResult = true;
                }
            }
            return blnResult;
        }

        protected override void OnOkCommand(object okCommandParam)
        {
            // Converts the parameter the same way as OnCanOkCommand; for option 3,
            // PressedButton.Value becomes 3.
            int iVariant = Convert.ToInt32(okCommandParam);
            this.PressedButton.Value = (decimal)iVariant;
            // The wrapper is updated before base.OnOkCommand runs, so the chosen number is already
            // in place when the base class handles the confirmation.
            base.OnOkCommand(okCommandParam);
        }
    }
}
