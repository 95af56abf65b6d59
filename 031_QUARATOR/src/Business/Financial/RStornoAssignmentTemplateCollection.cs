using QUARATOR.Common;

namespace QUARATOR.Business.Financial
{
    /// <summary>
    /// Все шаблоны назначения платежа по сторнировке.
    /// </summary>
    [RReadCollection("FINANCIALSHEMA.GetStornoAssignmentTemplates")]
    public class RStornoAssignmentTemplateCollection : RBaseObjectCollection<RStornoAssignmentTemplate>
    {
    }

    /// <summary>
    /// Находит шаблон назначения по сторнировке, заданный по умолчанию (с приоритетом 0); Result
    /// stays null when there is none.
    /// </summary>
    [RServiceName("FINANCIALSHEMA.GetDefaultStornoAssignmentTemplateID", AutoAddErrorParam = false)]
    class GetDefaultStornoAssignmentTemplateID : RExecServiceAdapter
    {
        [RServiceProperty("p_nTTID", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Decimal)]
        public decimal? Result { get; set; }
    }
}
