using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace QUARATOR.ProviderService.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Список каналов уведомлений. Items are added one by one, so each raises its own change event.
    /// </summary>
    public class NotificationChannelViewModelCollection : ObservableCollection<NotificationChannelViewModel>
    {
        public void AddRange(IEnumerable<NotificationChannelViewModel> items)
        {
            foreach (NotificationChannelViewModel item in items)
            {
                this.Add(item);
            }
        }
    }
}
