using System.Collections.Generic;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Клиенты, найденные в стоп-листах; смена отметки клиента приходит как замена элемента
    /// </summary>
    public class ClientInStopListCollection : ItemChangesObservableCollection<ClientInStopListViewModel>
    {
        public ClientInStopListCollection(List<ClientInStopListViewModel> clients)
            : base(clients)
        { }
    }
}
