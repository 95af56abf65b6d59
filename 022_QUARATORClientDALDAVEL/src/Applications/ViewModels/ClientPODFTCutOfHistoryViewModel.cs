/*
 * Backs the PODFT history-cut editing phase with an RPodFTCutOfHistory built from the ID on the
 * owning ClientPODFTCutOfHistoryActivity.
 */
using QUARATOR.TypeManager;
using QUARATOR.Client.DALDAVEL.Applications.Activities;
using QUARATOR.Business.Client;
using QUARATOR.Activity.Core;
using QUARATOR.TypeManager.Parameters.Base;
using QUARATOR.TypeManager.Parameters.Editors;
using QUARATOR.PhaseViewModel;
using QUARATOR.ViewModel.Core;
using QUARATOR.ViewModel.ValidationRules;
using QUARATOR.ViewModel.ComboEditors;
using QUARATOR.ViewModel;
using QUARATOR.ViewModel.Commands;
using QUARATOR.Controls.ValidationRules;

namespace QUARATOR.Client.DALDAVEL.Applications.ViewModels
{
    public class ClientPODFTCutOfHistoryViewModel : RBaseEditablePhaseViewModel
    {
        private RPodFTCutOfHistory objPodFT;

        public ClientPODFTCutOfHistoryViewModel(IActivity activity)
            : base(activity)
        {
            // The ID is unwrapped twice, so construction requires the activity to carry a set ID;
            // unlike ClientCutOfHistoryViewModel, there is no fallback to operation documents.
            decimal objCutOfHistoryID = (activity as ClientPODFTCutOfHistoryActivity).CutOfHistoryID.Value.Value;
            PodFT = new RPodFTCutOfHistory(objCutOfHistoryID);
        }

        public RPodFTCutOfHistory PodFT
        {
            get { return objPodFT; }
            set
            {
                // Assigning through the setter raises PropertyChanged, so bound views pick up the
                // new object.
                objPodFT = value;
                RaisePropertyChanged(() => PodFT);
            }
        }
    }

}
