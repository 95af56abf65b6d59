/*
 * Wraps the VIRTUAL_TABLES.CLEAR_VIRTUAL_B88 service, which takes no parameters, so a caller only
 * needs the parameterless constructor.
 */
using QUARATOR.Common;

namespace QUARATOR.Agree.Services
{
    /// <summary>
    /// Удаление всех ВЗ ДопИнформации
    /// </summary>
    [RServiceName("VIRTUAL_TABLES.CLEAR_VIRTUAL_B88", AutoAddErrorParam = false)]
    internal class AddInfoClearVirtualService : RExecServiceAdapter
    {
        public AddInfoClearVirtualService(){}
    }
}
