using QUARATOR.Common;

namespace LANVOVO.Payment.DALDAVEL.Service
{
    /// <summary>
    /// Сервис очистки параметров выражения отчетов.
    /// </summary>
	[RServiceNameAttribute("TREE.ClearCashReport",AutoAddErrorParam=false)]
    internal class ClearTreeCashReportService : RExecServiceAdapter
    {

    }
}
