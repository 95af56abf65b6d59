using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager.SystemComponent.Internal.Service
{
    /// <summary>
    /// Удаляет компонент
    /// </summary>

#if DEBUG
    [RServicePropertyAttribute(RGenerateServiceAttribute.PropertyObjectCodeName, "Type_Delete")]
    [RServicePropertyAttribute(RGenerateServiceAttribute.PropertyObjectKindCodeName, "Service")]
    [RServicePropertyAttribute(RGenerateServiceAttribute.PropertyObjectName, "Удаляет компонент")] 
#endif
    [RServiceName("COMPONENT_MANAGER.Component_Delete", AutoAddErrorParam = true)]
    internal class RComponentDeleteService : RExecServiceAdapter
    {
        private decimal m_ComponentID;
        [RServiceProperty("p_nP18OBID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
        public decimal ComponentID { get { return m_ComponentID; } set { m_ComponentID = value; } }
    }
}
