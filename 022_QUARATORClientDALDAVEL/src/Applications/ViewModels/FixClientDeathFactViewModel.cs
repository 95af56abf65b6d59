using QUARATOR.Activity.Core;
using QUARATOR.Business.Client;
using QUARATOR.BusinessFactory;
using QUARATOR.Client.DALDAVEL.Applications.Activities;
using QUARATOR.Common;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Client.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Model of the step that records the death of a client; the client is the one the step's
    /// "ИДКлиента" parameter names.
    /// </summary>
    public class FixClientDeathFactViewModel : RBaseEditablePhaseViewModel
    {
        private readonly FixClientDeathFactActivity fixActivity;

        private RClient client;

        public FixClientDeathFactViewModel(IActivity activity)
            : base(activity)
        {
            fixActivity = (FixClientDeathFactActivity)activity;
            // Ok asks for confirmation, then fixes the death in a transaction of its own.
            UseStandardUserConfirmFramework = true;
            ConfirmQuestionOnOk = true;
            QuestionTitleOnOk = "Зафиксировать факт смерти клиента?";
        }

        /// <summary>
        /// ID of the client, or null when the step was given none.
        /// </summary>
        public decimal? ClientID
        {
            get { return fixActivity.ClientID == null ? null : fixActivity.ClientID.Value; }
        }

        /// <summary>
        /// Клиент, смерть которого фиксируется; дата смерти вводится в нём
        /// </summary>
        public RClient Client
        {
            get { return client; }
            private set
            {
                client = value;
                RaisePropertyChanged(() => this.Client);
            }
        }

        protected override void OnInitialize()
        {
            try
            {
                if (ClientID == null)
                {
                    throw new RGeneralException("Не задан ИД клиента");
                }
                Client = RBusinessObjectFactory.Current.CreateObject<RClient>(ClientID.Value);
                Client.Load();
            }
            catch (RGeneralException ex)
            {
                ShowErrors(ex);
                Activity.Terminate();
            }
            base.OnInitialize();
        }

        /// <summary>
        /// The death date and the death certificate among the client's documents go to the bank's
        /// record of the death.
        /// </summary>
        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            Client.FixDeathFact(provider, ScriptState);
        }
    }
}
