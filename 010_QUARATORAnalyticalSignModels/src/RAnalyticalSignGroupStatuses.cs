using QUARATOR.ViewModel.Core;

namespace QUARATOR.AnalyticalSign.Models
{
    /// <summary>
    /// Статус группы аналитических признаков
    /// </summary>
    public enum RAnalyticalSignGroupStatuses
    {
        [DisplayString("Закрыта")]
        Closed = 0,

        [DisplayString("Открыта")]
        Opened = 1
    }
}
