using QUARATOR.Common;

namespace QUARATOR.Business.Accounting
{
    /// <summary>
    /// Суммы, рассчитанные сервисом расчета сумм (RMakeSumsService) для последнего рассчитанного
    /// документа.
    /// </summary>
    [RReadCollection("FF.GetCalcSums")]
    public class RCalcSumCollection : RBaseObjectCollection<RAccountingSumOrFactor>
    {
    }
}
