using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;

namespace LANVOVO.Payment.DALDAVEL.Service
{
    /// <summary>
    /// Сервис очистки документов доп. информации в вирутальных таблицах B88
    /// </summary>
	[RServiceNameAttribute("VIRTUAL_TABLES.CLEAR_VIRTUAL_B88",AutoAddErrorParam=false)]
	internal class OperPhaseDocumentAddInfoClearVirtualService : RExecServiceAdapter
    {

    }
}
