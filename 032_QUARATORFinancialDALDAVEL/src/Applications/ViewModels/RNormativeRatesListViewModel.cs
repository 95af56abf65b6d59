using System.Windows.Controls;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Payment;
using QUARATOR.Business.Payment.ReplicatedObject.DataGrid.DataGridItem;
using QUARATOR.Collection;
using QUARATOR.Core.Event;
using QUARATOR.CoreActivities.DataGrid;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Модель представления для списка нормативных курсов.
    /// </summary>
    class RNormativeRatesListViewModel : DataGridViewModel
    {
        public RNormativeRatesListViewModel (IVisualActivity activity, CYDALIXCollection sqlCollection, QUARATOR.Business.TypeManager.Report.CydaLixReport report) : base((IActivity)activity, sqlCollection, report) { }

        /// <summary>
        /// Обрабатывает события.
        /// </summary>
        protected override void OnEvent(QUARATOR.Core.Event.IEvent e)
        {
            // Base handling runs first for every event, including normative-rate ones.
            base.OnEvent(e);
            // Both sides are cast to long because they are different enum types. Only insert,
            // modify or delete events about normative rates start the refill.
            if ((long)e.ObjectType == (long)QUARATOR.Business.Financial.ObjectType.reNormativeRate &&
              (e.EventType == REventType.ObjectAdded ||
               e.EventType == REventType.ObjectModified ||
               e.EventType == REventType.ObjectDeleted))
            {
                // Непосредственно обновляем колекцию SQL
                // Если обновить через ViewModel тогда если 
                // будет открыто окно на дату которой нет в модели тогда проблемы.
                SqlCollection.AsyncFill();
            }
        }
    }
}
