using System;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Model of the registration of the payment rating indicators of the settlement account and of
    /// the bank: the indicators are loaded with a copy of their values, saved together, or put back
    /// from the copy on cancel
    /// </summary>
    public class RegistrationRatingOfBankViewModel : RBaseEditablePhaseViewModel
    {
        private IndikatorPayRaitingKorrAccountCollection m_Indikators;

        public RegistrationRatingOfBankViewModel(IActivity activity)
            : base(activity)
        {
        }

        public IndikatorPayRaitingKorrAccountCollection Indikators
        {
            get
            {
                if (m_Indikators == null)
                {
                    m_Indikators = new IndikatorPayRaitingKorrAccountCollection();
                    m_Indikators.Load();
                    m_Indikators.CopyData();
                }
                return m_Indikators;
            }
        }

        public IndikatorPayRaitingKorrAccount SelectedIndikator { get; set; }

        public ICommand SaveCommand
        {
            get { return new RDelegateCommand(delegate () { Save(); }); }
        }

        public ICommand CancelCommand
        {
            get { return new RDelegateCommand(delegate () { Cancel(); }); }
        }

        private void Save()
        {
            try
            {
                Indikators.Save(ScriptState);
                Indikators.CopyData();
                OnOkCommand();
            }
            catch (RGeneralException error)
            {
                ShowErrors(error.ErrorCollection);
            }
            catch (Exception error)
            {
                ShowErrors(new RGeneralException(error.ToString()).ErrorCollection);
            }
        }

        private void Cancel()
        {
            Indikators.BackCopyData();
            OnCloseCommand();
        }
    }
}
