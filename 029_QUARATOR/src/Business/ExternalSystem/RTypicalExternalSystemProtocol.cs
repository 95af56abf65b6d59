using System.Data;
using System.Linq;

using QUARATOR.Common;

namespace QUARATOR.Business.ExternalSystem
{
    /// <summary>
    /// Типовой протокол обмена с внешними системами.
    /// </summary>
    [RLoadProcedure("EXTERNAL_SYSTEM.TypicalProtocol_GetCRS", AutoAddErrorParam = false)]
    [RSavedClassProperty("p_nPRID", "p_nPRID", "ID", LoadOraType = DbParameterType.Number, LoadDirection = ParameterDirection.Input)]
    public class RTypicalExternalSystemProtocol : RObject
    {
        public RTypicalExternalSystemProtocol() :
            base(/*объект не только для чтения */ false)
        {
        }
    }

    /// <summary>
    /// Список типовых протоколов обмена.
    /// </summary>
    [RReadCollection("EXTERNAL_SYSTEM.TypicalProtocolList_GetCRS", AutoAddErrorParam = false, Method = RReadMethod.Mapping)]
    public class RTypicalExternalSystemProtocolList : RBaseObjectCollection<RTypicalExternalSystemProtocol>
    {
        /// <summary>
        /// Ищет протокол по идентификатору; null, если такого нет.
        /// </summary>
        public RTypicalExternalSystemProtocol FindById(decimal p_nID)
        {
            return this.FirstOrDefault(p => p.ID == p_nID);
        }
    }
}
