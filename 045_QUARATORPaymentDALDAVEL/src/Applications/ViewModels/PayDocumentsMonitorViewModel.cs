using System.Data;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    using QUARATOR.Activity.Core;
    using QUARATOR.Business.TypeManager.Report;
    using QUARATOR.Collection;
    using QUARATOR.CoreActivities.DataGrid;
    using QUARATOR.Core;
    using QUARATOR.Core.Event;

    /// <summary>
    /// Data grid of internal payment documents that keeps a changed document visible when the
    /// status filters would hide it.
    /// </summary>
    public class PayDocumentsMonitorViewModel : DataGridViewModel
    {
        /// <summary>
        /// Инициализирует экземпляр класса
        /// </summary>
        /// <param name="activity">Активность</param>
        /// <param name="sqlCollection">SQL-коллекция</param>
        public PayDocumentsMonitorViewModel(IVisualActivity activity, CYDALIXCollection sqlCollection, CydaLixReport report) : base(activity, sqlCollection, report)
        {
            this.Title = "Монитор внутренних платёжных документов";
        }


        /// <summary>
        /// Обработчик событий
        /// </summary>
        /// <param name="e">Событие</param>
        protected override void OnEvent(IEvent e)
        {
            // Update events for an internal payment document go through the filter-clearing
            // path; every other event goes to the base handler as is.
            if ((e.ObjectType == RObjectStandardTypes.InternalPayDoc) && (e.EventType == REventType.Update))
            {
                if ((this.SqlCollection != null) && (e.Objects.Count > 0))
                {
                    // Only the first object of the event is looked up.
                    IEventObject[] array = new IEventObject[1];
                    //получаем ИД документа, который был изменён
                    e.Objects.CopyTo(array, 0);

                    // ищем ИД этого документа в коллекции
                    DataRow[] foundRows = this.SqlCollection.FindByID(array[0].ObjectID, e.ObjectTypeID);

                    //если такой документ есть в коллекции
                    if (foundRows != null)
                    {
                        //предварительно сохраняем состояние фильтров "статус плат. документа", "статус меморандарного ордера"
                        object payDocStatus = this.SqlCollection.Parameters["PayDocumentStatus"].Value;
                        // The status filters are saved so the refresh can run without them and
                        // then be put back.
                        object memOrderStatus = this.SqlCollection.Parameters["MemOrderStatus"].Value;

                        //устанавливаем фильтры в null
                        this.SqlCollection.Parameters["PayDocumentStatus"].Value = null;
                        // With both status filters null, the base refresh does not drop a row
                        // whose status has just changed.
                        this.SqlCollection.Parameters["MemOrderStatus"].Value = null;

                        //обращаемся к базовому методу
                        base.OnEvent(e);

                        //восстанавливаем состояние фильтров па их значения до этого события
                        this.SqlCollection.Parameters["PayDocumentStatus"].Value = payDocStatus;
                        // The filters are restored after the refresh; if base.OnEvent throws, they
                        // stay null.
                        this.SqlCollection.Parameters["MemOrderStatus"].Value = memOrderStatus;
                    }
                }
            }
            else
            {
                base.OnEvent(e);
            }
        }
    }
}
