using System.Collections.Generic;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Совпадения клиента со стоп-листами; смена отметки или примечания приходит как замена элемента
    /// </summary>
    public class StopListMatchCollection : ItemChangesObservableCollection<StopListMatchViewModel>
    {
        public StopListMatchCollection(List<StopListMatchViewModel> matches)
            : base(matches)
        { }
    }
}
