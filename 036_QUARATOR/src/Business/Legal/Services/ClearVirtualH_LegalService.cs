using QUARATOR.Legal;
using QUARATOR.Common;


namespace QUARATOR.Business.Legal.Services
{
    /// <summary>
    /// Очистка временной ILegal
    /// </summary>
    [RServiceName("VIRTUAL_TABLES.CLEAR_VIRTUAL_H_LEGAL", AutoAddErrorParam = false)]
    class ClearVirtualH_LegalService : RExecServiceAdapter
    {

    }
}
