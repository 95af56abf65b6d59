/*
 * Holds the client shown in the client details panel and raises a change notification whenever it
 * is replaced. The client is passed in directly or taken from a ClientDetailsActivity.
 */
using QUARATOR.Business.Client;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using System.Windows;
using QUARATOR.Client.DALDAVEL.Applications.Activities;
using QUARATOR.Core;
using QUARATOR.Common;
using System.Linq.Expressions;

namespace QUARATOR.Client.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Модель представления подробной информации о клиенте
    /// </summary>
    public class ClientDetailsViewModel : RBaseEditablePhaseViewModel
    {

        #region Поля

        INatural m_Client;

        #endregion

        public ClientDetailsViewModel(IActivity activity, INatural client) : base(activity) { this.Client = client; }
        /// <summary>
        /// The cast throws InvalidCastException for any other activity type. The client is taken
        /// from the activity once, at construction, and not re-read later.
        /// </summary>
        public ClientDetailsViewModel(IActivity activity) : this(activity, ((ClientDetailsActivity)activity).Client) { }

        #region Источники значений для View

        /// <summary>
        /// Клиент
        /// </summary>
        public INatural Client
        {
            get { return m_Client; }
            set 
            {
                m_Client = value;
                // The notification is raised on every assignment, including the constructor's,
                // even when the value is unchanged.
                RaisePropertyChanged(() =>this.Client);
            }
        }

        #endregion

       
    }
}
