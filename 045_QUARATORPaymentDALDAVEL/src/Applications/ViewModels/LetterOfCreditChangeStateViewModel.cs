/*
 * Prepares a letter of credit for a change to the state requested by the activity, while the view
 * model is being built. The constructor reads LC, which lazily creates the letter of credit from
 * the first operation document. It then checks that the target state exists in the object's
 * metadata and fills fields for that state: confirmation date and operator for state 1, close
 * reason, date and operator for state 7. Finally it assigns the state. Saving runs the base save
 * and then writes the letter of credit through the same provider, and OK is enabled only while the
 * object has unsaved changes.
 */
using QUARATOR.Payment.DALDAVEL.Applications.Activities;
using QUARATOR.Payment.LetterOfCredit;
using System.Linq;
using QUARATOR.Common;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core;
using System.ComponentModel;
using System;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.BusinessFactory;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    public class LetterOfCreditChangeStateViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Null when the activity passed in is not a LetterOfCreditChangeStateActivity;
        /// LC_Changestate then skips all work.
        /// </summary>
        private LetterOfCreditChangeStateActivity _activity;

        private RLetterCredit _lc;

        #region Constructors

        public LetterOfCreditChangeStateViewModel(IActivity activity)
            : base(activity)
        {
            _activity = activity as LetterOfCreditChangeStateActivity;

            this.UseStandardUserConfirmFramework = true;

            // Runs in the constructor, so the form opens with the object already switched to the
            // target state and its fields filled.
            LC_Changestate();
        }

        #endregion

        #region Private Methods
        private void LC_Changestate()
        {

            if (_activity != null && LC != null)
            {
                // Loads the stored data and leaves edit mode before the metadata states are read
                // and fields are overwritten below.
                LC.Load();
                LC.IsEditMode = false;

                IStateCollection states = LC.MetadataObject.States;
                // An unknown target state adds an error and terminates the activity. The view
                // model is built while the activity starts, where Terminate throws, so the steps
                // below do not run.
                if (!states.Any(state => state.ApplicationStateID == (int)_activity.NewStateID.Value.Value))
                {
                    ErrorCollection.Add(new RError("TEXT", "Некорректное состояние аккредитива."));
                    _activity.Terminate();
                }

                // These flags already default to true; they are reset here before LC_Close may
                // turn IsEditReason off.
                IsEditReason = true;
                IsVisibleReason = true;
                IsVisibleCommentClose = true;
                int newState = (int)_activity.NewStateID.Value.Value;
                // States other than 1 and 7 get no extra fields, only the state assignment after
                // the switch.
                switch (newState)
                {
                    case 1://await_confirm_recip_exec_bank
                        LC_AwaitConfirmRecipExecBank(_activity, LC);
                        break;
                    case 7://close
                        LC_Close(_activity, LC);
                        break;
                }
                // First throws when no state matches, so this line relies on the existence check
                // above having passed.
                LC.State = LC.MetadataObject.States.First(state => state.ApplicationStateID == newState);
            }
        }
        #endregion

        #region Properties

        public RLetterCredit LC
        {
            get
            {
                // Lazy creation; if the factory returns null, the handler is not attached and the
                // next access tries again.
                if (_lc == null)
                {
                    _lc = _lcLoad(_activity);
                    if (_lc != null)
                        _lc.PropertyChanged += new PropertyChangedEventHandler(_lc_PropertyChanged);
                }
                return _lc;
            }
        }

        void _lc_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        private RLetterCredit _lcLoad(LetterOfCreditChangeStateActivity act)
        {
            // The ID always comes from the first operation document of the script state, not from
            // the activity argument.
            decimal lcID = ScriptState.OperationDocuments[0].PrimaryObjectID;
            return RBusinessObjectFactory.Current.CreateObject<RLetterCredit>(lcID);
           
        }

        public bool IsClose
        {
            get
            {
                // True only for state 7, the same code that the switch routes to LC_Close.
                return _activity.NewStateID.Value.Value == 7;
            }
        }

        private bool _isEditReason = true;
        public bool IsEditReason
        {
            get
            {
                return _isEditReason;
            }
            set
            {
                _isEditReason = value;
                // Notifies bindings so the reason field's editability updates on screen.
                NotifyPropertyChanged(() => IsEditReason);
            }
        }

        private bool _isVisibleReason = true;
        public bool IsVisibleReason
        {
            get
            {
                return _isVisibleReason;
            }
            set
            {
                _isVisibleReason = value;
                NotifyPropertyChanged(() => IsVisibleReason);
            }
        }


        private bool _isVisibleCommentClose = true;
        public bool IsVisibleCommentClose
        {
            get
            {
                return _isVisibleCommentClose;
            }
            set
            {
                _isVisibleCommentClose = value;
                NotifyPropertyChanged(() => IsVisibleCommentClose);
            }
        }


        #endregion

        #region

        /// <summary>
        /// Закрытие LC
        /// </summary>
        /// <param name="act"></param>
        /// <param name="lc"></param>
        private void LC_Close(LetterOfCreditChangeStateActivity act, RLetterCredit lc)
        {
            Title = "Ввод причины закрытия аккредитива.";
            // When the activity already carries a close reason, the matching list item is selected
            // by comparing its value as a decimal. FirstOrDefault leaves null when nothing
            // matches. The reason then shows as read-only.
            if (act.ReasonCloseID != null && !act.ReasonCloseID.IsNull)
            {
                lc.ReasonClose = lc.ReasonCloseList.FirstOrDefault(itm=>(itm.Value as decimal?) == act.ReasonCloseID.Value);
                IsEditReason = false;
                IsVisibleReason = true;
            }

            // Close date uses the local clock; the closing operator comes from the script state.
            lc.DateExecClose = DateTime.Now;
            lc.OperExecCloseID = ScriptState.EMID;
        }

        /// <summary>
        /// ожидание подтверж. банка получат. об исполнении
        /// </summary>
        /// <param name="act"></param>
        /// <param name="lc"></param>
        private void LC_AwaitConfirmRecipExecBank(LetterOfCreditChangeStateActivity act, RLetterCredit lc)
        {
            lc.DateConfirm = System.DateTime.Now;
            lc.OperConfirmID = ScriptState.EMID;
            // Sets state 1 here; LC_Changestate assigns the same state again after the switch.
            lc.State = lc.MetadataObject.States.First(state => state.ApplicationStateID == 1);
        }
        #endregion

        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            // The base save runs first, and the letter of credit is then saved through the same
            // provider.
            base.VirtOnSave(provider, okCommandParam);

            if (LC != null)
                LC.Save(provider);
        }

        #region Command

        protected override bool OnCanOkCommand()
        {
            // Without pending changes on LC, OK stays disabled even if the base allows it.
            bool result = base.OnCanOkCommand() && LC != null && LC.NeedToSave;

            return result;
        }

        protected override void OnOkCommand()
        {
            {
                // Clears earlier messages so stale errors do not block the base OK handling.
                ErrorCollection.Clear();

                base.OnOkCommand();
            }
        }
        protected override void OnCloseCommand()
        {
            // Clears errors before closing so none carry over from the form.
            ErrorCollection.Clear();

            base.OnCloseCommand();
        }
        #endregion

    } // класс
} //namespace
