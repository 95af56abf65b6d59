/*
 * Defines a script phase that offers up to twenty text options and records which one the user
 * picks. Script parameters fill the Message wrappers, the heading text and the back-button flag.
 * OnStarting refuses to start when none of the first ten options has a value: it records an error
 * and terminates. OnGetView and OnGetViewModel then pair a SelectCaseView with an
 * RSelectCaseViewModel and copy every option that has a value into the view model. The
 * PressedButton wrapper created in the constructor is the same object the view model writes the
 * chosen option number into, so the result appears on this activity's parameter without any copy
 * back.
 */
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Core;
using QUARATOR.Utility;
using QUARATOR.Common;

namespace QUARATOR.Activity.Core
{
    /// <summary>
    /// Every parameter is a wrapper that may be null when the script omits it, or may report
    /// IsNull; both cases are treated as unset throughout this class.
    /// </summary>
    public class RSelectCasePhaseVisualActivity : RBasePhaseActivity
    {
        public RSelectCasePhaseVisualActivity(IScriptState scriptState)
            : base(scriptState)
        {
            // Starts at 0, which lies outside the 1 to 20 range that the view model's OnOkCommand
            // accepts; that command overwrites Value on this same instance with the chosen number.
            PressedButton = new NumberWrapper(0);
        }

        #region Parameters

        /// <summary>
        /// Optional; when it is null or IsNull, the back button stays shown, as decided in
        /// OnGetViewModel.
        /// </summary>
        private BoolWrapper m_HideBackButton;
        [ActivityParameter(AlternativeName = "СкрытьНазад")]
        public BoolWrapper HideBackButton
        {
            get
            {
                return m_HideBackButton;
            }
            set
            {
                m_HideBackButton = value;
            }
        }

        /// <summary>
        /// Optional heading for the option group; a null, IsNull or whitespace-only value leaves
        /// the view model's default heading in place.
        /// </summary>
        private StringWrapper m_GroupBoxText;
        [ActivityParameter(AlternativeName = "ЗаголовокВариантовВыбора")]
        public StringWrapper GroupBoxText
        {
            get
            {
                return m_GroupBoxText;
            }
            set
            {
                m_GroupBoxText = value;
            }
        }

        #region "Вариант-1"

        /// <summary>
        /// Option texts one to twenty are copied one to one onto Message1 to Message20 of the view
        /// model, but only when they have a value.
        /// </summary>
        private StringWrapper m_Message1;
        [ActivityParameter(AlternativeName = "Вариант1")]
        public StringWrapper Message1
        {
            get
            {
                return m_Message1;
            }
            set
            {
                m_Message1 = value;
            }
        }

        private StringWrapper m_Message2;
        [ActivityParameter(AlternativeName = "Вариант2")]
        public StringWrapper Message2
        {
            get
            {
                return m_Message2;
            }
            set
            {
                m_Message2 = value;
            }
        }

        private StringWrapper m_Message3;
        [ActivityParameter(AlternativeName = "Вариант3")]
        public StringWrapper Message3
        {
            get
            {
                return m_Message3;
            }
            set
            {
                m_Message3 = value;
            }
        }

        private StringWrapper m_Message4;
        [ActivityParameter(AlternativeName = "Вариант4")]
        public StringWrapper Message4
        {
            get
            {
                return m_Message4;
            }
            set
            {
                m_Message4 = value;
            }
        }

        private StringWrapper m_Message5;
        [ActivityParameter(AlternativeName = "Вариант5")]
        public StringWrapper Message5
        {
            get
            {
                return m_Message5;
            }
            set
            {
                m_Message5 = value;
            }
        }

        private StringWrapper m_Message6;
        [ActivityParameter(AlternativeName = "Вариант6")]
        public StringWrapper Message6
        {
            get
            {
                return m_Message6;
            }
            set
            {
                m_Message6 = value;
            }
        }

        private StringWrapper m_Message7;
        [ActivityParameter(AlternativeName = "Вариант7")]
        public StringWrapper Message7
        {
            get
            {
                return m_Message7;
            }
            set
            {
                m_Message7 = value;
            }
        }

        private StringWrapper m_Message8;
        [ActivityParameter(AlternativeName = "Вариант8")]
        public StringWrapper Message8
        {
            get
            {
                return m_Message8;
            }
            set
            {
                m_Message8 = value;
            }
        }

        private StringWrapper m_Message9;
        [ActivityParameter(AlternativeName = "Вариант9")]
        public StringWrapper Message9
        {
            get
            {
                return m_Message9;
            }
            set
            {
                m_Message9 = value;
            }
        }

        /// <summary>
        /// From option ten on, the alternative names carry an underscore before the number, unlike
        /// options one to nine.
        /// </summary>
        private StringWrapper m_Message10;
        [ActivityParameter(AlternativeName = "Вариант_10")]
        public StringWrapper Message10
        {
            get
            {
                return m_Message10;
            }
            set
            {
                m_Message10 = value;
            }
        }

        private StringWrapper m_Message11;
        [ActivityParameter(AlternativeName = "Вариант_11")]
        public StringWrapper Message11
        {
            get
            {
                return m_Message11;
            }
            set
            {
                m_Message11 = value;
            }
        }

        private StringWrapper m_Message12;
        [ActivityParameter(AlternativeName = "Вариант_12")]
        public StringWrapper Message12
        {
            get
            {
                return m_Message12;
            }
            set
            {
                m_Message12 = value;
            }
        }

        private StringWrapper m_Message13;
        [ActivityParameter(AlternativeName = "Вариант_13")]
        public StringWrapper Message13
        {
            get
            {
                return m_Message13;
            }
            set
            {
                m_Message13 = value;
            }
        }

        private StringWrapper m_Message14;
        [ActivityParameter(AlternativeName = "Вариант_14")]
        public StringWrapper Message14
        {
            get
            {
                return m_Message14;
            }
            set
            {
                m_Message14 = value;
            }
        }

        private StringWrapper m_Message15;
        [ActivityParameter(AlternativeName = "Вариант_15")]
        public StringWrapper Message15
        {
            get
            {
                return m_Message15;
            }
            set
            {
                m_Message15 = value;
            }
        }

        private StringWrapper m_Message16;
        [ActivityParameter(AlternativeName = "Вариант_16")]
        public StringWrapper Message16
        {
            get
            {
                return m_Message16;
            }
            set
            {
                m_Message16 = value;
            }
        }

        private StringWrapper m_Message17;
        [ActivityParameter(AlternativeName = "Вариант_17")]
        public StringWrapper Message17
        {
            get
            {
                return m_Message17;
            }
            set
            {
                m_Message17 = value;
            }
        }

        private StringWrapper m_Message18;
        [ActivityParameter(AlternativeName = "Вариант_18")]
        public StringWrapper Message18
        {
            get
            {
                return m_Message18;
            }
            set
            {
                m_Message18 = value;
            }
        }

        private StringWrapper m_Message19;
        [ActivityParameter(AlternativeName = "Вариант_19")]
        public StringWrapper Message19
        {
            get
            {
                return m_Message19;
            }
            set
            {
                m_Message19 = value;
            }
        }

        private StringWrapper m_Message20;
        [ActivityParameter(AlternativeName = "Вариант_20")]
        public StringWrapper Message20
        {
            get
            {
                return m_Message20;
            }
            set
            {
                m_Message20 = value;
            }
        }




        /// <summary>
        /// The setter is internal, so code outside this assembly cannot replace the wrapper;
        /// replacing it after OnGetViewModel would detach it from the instance the view model
        /// writes into.
        /// </summary>
        private NumberWrapper m_PressedButton;
        [ActivityParameter(AlternativeName = "ВыбранныйВариант")]
        public NumberWrapper PressedButton
        {
            get
            {
                return m_PressedButton;
            }
            internal set
            {
                m_PressedButton = value;
            }
        }
        #endregion
        #endregion

        protected override void OnStarted()
        {
            base.OnStarted();
        }

        /// <summary>
        /// Checks that at least one option has a value before the phase starts. The scan looks at
        /// Message1 to Message10 only and stops at the first one that is set. An option counts as
        /// set when its wrapper exists and is not IsNull, even if its text is blank, so a
        /// whitespace-only Message1 passes here yet is collapsed in the view. For example, with
        /// only Message3 set, the chain reaches the third branch and sets blnOk.
        /// </summary>
        protected override void OnStarting(IActivityParameters parameters)
        {
            bool blnOk = false;
            if (this.Message1 != null && !this.Message1.IsNull)
            {
                blnOk = true;
            }
            else
                if (this.Message2 != null && !this.Message2.IsNull)
                {
                    blnOk = true;
                }
                else
                    if (this.Message3 != null && !this.Message3.IsNull)
                    {
                        blnOk = true;
                    }
                    else
                        if (this.Message4 != null && !this.Message4.IsNull)
                        {
                            blnOk = true;
                        }
                        else
                            if (this.Message5 != null && !this.Message5.IsNull)
                            {
                                blnOk = true;
                            }
                            else
                                if (this.Message6 != null && !this.Message6.IsNull)
                                {
                                    blnOk = true;
                                }
                                else
                                    if (this.Message7 != null && !this.Message7.IsNull)
                                    {
                                        blnOk = true;
                                    }
                                    else
                                        if (this.Message8 != null && !this.Message8.IsNull)
                                        {
                                            blnOk = true;
                                        }
                                        else
                                            if (this.Message9 != null && !this.Message9.IsNull)
                                            {
                                                blnOk = true;
                                            }
                                            else
                                                if (this.Message10 != null && !this.Message10.IsNull)
                                                {
                                                    blnOk = true;
                                                }
            // With no option set, an ERROR_PARAMS error is added to the script's error collection
            // and the activity is terminated; base.OnStarting still runs afterwards in both cases.
            if (!blnOk)
            {
                base.ScriptState.ErrorCollection.Add(new RError("ERROR_PARAMS", "Не задано ни одного варианта"));
                Terminate();
            }
            base.OnStarting(parameters);
        }

        /// <summary>
        /// Returns a new SelectCaseView on each call.
        /// </summary>
        protected override View.Core.IView OnGetView()
        {
            SelectCaseView view = new SelectCaseView();
            return view;
        }

        protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
        {
            // The back button is shown unless HideBackButton is present, not IsNull and true.
            bool hideBackButton = false;
            if (this.HideBackButton != null && !this.HideBackButton.IsNull)
            {
                hideBackButton = this.HideBackButton.Value.Value;
            }

            // Passing this activity lets the view model's back command terminate it.
            RSelectCaseViewModel viewModel = new RSelectCaseViewModel(this, hideBackButton);
            // Hands over the wrapper itself rather than its number, so the view model's OK command
            // writes the choice straight into this activity's PressedButton.
            viewModel.PressedButton = this.PressedButton;

            // A blank heading is skipped, so the view model keeps the default heading set in its
            // constructor.
            if (this.GroupBoxText != null && !this.GroupBoxText.IsNull && !string.IsNullOrWhiteSpace(this.GroupBoxText.Value))
            {
                viewModel.GroupBoxText = this.GroupBoxText.Value;
            }
            // Options without a value are left unassigned, so that view model slot stays null and
            // its visibility property reports Collapsed; gaps are allowed, for example only
            // Message1 and Message4 set gives Visible for just those two slots.
            if (this.Message1 != null && !this.Message1.IsNull)
            {
                viewModel.Message1 = this.Message1.Value;
            }
            if (this.Message2 != null && !this.Message2.IsNull)
            {
                viewModel.Message2 = this.Message2.Value;
            }
            if (this.Message3 != null && !this.Message3.IsNull)
            {
                viewModel.Message3 = this.Message3.Value;
            }
            if (this.Message4 != null && !this.Message4.IsNull)
            {
                viewModel.Message4 = this.Message4.Value;
            }
            if (this.Message5 != null && !this.Message5.IsNull)
            {
                viewModel.Message5 = this.Message5.Value;
            }
            if (this.Message6 != null && !this.Message6.IsNull)
            {
                viewModel.Message6 = this.Message6.Value;
            }
            if (this.Message7 != null && !this.Message7.IsNull)
            {
                viewModel.Message7 = this.Message7.Value;
            }
            if (this.Message8 != null && !this.Message8.IsNull)
            {
                viewModel.Message8 = this.Message8.Value;
            }
            if (this.Message9 != null && !this.Message9.IsNull)
            {
                viewModel.Message9 = this.Message9.Value;
            }
            if (this.Message10 != null && !this.Message10.IsNull)
            {
                viewModel.Message10 = this.Message10.Value;
            }

            // Options 11 to 20 are copied by the same rule, although OnStarting does not look at
            // them.
            if (this.Message11 != null && !this.Message11.IsNull)
            {
                viewModel.Message11 = this.Message11.Value;
            }
            if (this.Message12 != null && !this.Message12.IsNull)
            {
                viewModel.Message12 = this.Message12.Value;
            }
            if (this.Message13 != null && !this.Message13.IsNull)
            {
                viewModel.Message13 = this.Message13.Value;
            }
            if (this.Message14 != null && !this.Message14.IsNull)
            {
                viewModel.Message14 = this.Message14.Value;
            }
            if (this.Message15 != null && !this.Message15.IsNull)
            {
                viewModel.Message15 = this.Message15.Value;
            }
            if (this.Message16 != null && !this.Message16.IsNull)
            {
                viewModel.Message16 = this.Message16.Value;
            }
            if (this.Message17 != null && !this.Message17.IsNull)
            {
                viewModel.Message17 = this.Message17.Value;
            }
            if (this.Message18 != null && !this.Message18.IsNull)
            {
                viewModel.Message18 = this.Message18.Value;
            }
            if (this.Message19 != null && !this.Message19.IsNull)
            {
                viewModel.Message19 = this.Message19.Value;
            }
            if (this.Message20 != null && !this.Message20.IsNull)
            {
                viewModel.Message20 = this.Message20.Value;
            }
            return viewModel;
        }
    }
}
