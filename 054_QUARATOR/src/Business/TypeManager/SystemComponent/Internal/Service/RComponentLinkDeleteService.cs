using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager.SystemComponent.Internal.Service
{
    /// <summary>
    /// Удаляет связь компонентов
    /// </summary>

#if DEBUG
    [RServicePropertyAttribute(RGenerateServiceAttribute.PropertyObjectCodeName, "ComponentLink_Delete")]
    [RServicePropertyAttribute(RGenerateServiceAttribute.PropertyObjectKindCodeName, "Service")]
    [RServicePropertyAttribute(RGenerateServiceAttribute.PropertyObjectName, "Удаляет связь компонентов")] 
#endif
    [RServiceName("COMPONENT_MANAGER.ComponentLink_Delete", AutoAddErrorParam =true)]
    internal class RComponentLinkDeleteService : RExecServiceAdapter
    {
        private decimal m_ComponentLinkID;
        [RServiceProperty("p_nP19OBID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
        public decimal ComponentLinkID { get { return m_ComponentLinkID; } set { m_ComponentLinkID = value; } }
    }
}
