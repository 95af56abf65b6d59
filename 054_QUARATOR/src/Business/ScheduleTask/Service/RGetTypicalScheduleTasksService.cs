using QUARATOR.Common;

namespace QUARATOR.Business.ScheduleTask.Service
{
    #region Предопределённые процедуры

    // The catalogue is read with this procedure; the class adds nothing to the adapter.
    [RReadCollection("JOBUTILS.TypicalJob_GetListCRS")]

    #endregion

    /// <summary>
    /// Сервис загрузки типовых регламентных заданий
    /// </summary>
    internal class RGetTypicalScheduleTasksService : RCollectionServiceAdapter
    {
    }
}
