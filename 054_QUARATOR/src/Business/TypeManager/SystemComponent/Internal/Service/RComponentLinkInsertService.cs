using System;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager.SystemComponent.Internal.Service
{
    /// <summary>
    /// Добавляет связь между компонентами
    /// </summary>

#if DEBUG
    [RServicePropertyAttribute(RGenerateServiceAttribute.PropertyObjectCodeName, "ComponentLink_Insert")]
    [RServicePropertyAttribute(RGenerateServiceAttribute.PropertyObjectKindCodeName, "Service")]
    [RServicePropertyAttribute(RGenerateServiceAttribute.PropertyObjectName, "Добавляет связь между компонентами")] 
#endif
    [RServiceName("COMPONENT_MANAGER.ComponentLink_Insert", AutoAddErrorParam = true)]
    internal class RComponentLinkInsertService : RComponentLinkDeleteService
    {
        [RServiceProperty("p_nP19OWNR", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Number)]
        public decimal OwnerID { get; set; }

        [RServiceProperty("p_nP19OWST", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Number)]
        public decimal OwnerTypeID { get; set; }

        [RServiceProperty("p_nP19MBID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Number)]
        public decimal DestObjectID { get; set; }

        [RServiceProperty("p_nP19MBST", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Number)]
        public decimal DestObjectTypeID { get; set; }
        
        [RServiceProperty("p_sP19NAME", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Number)]
        public string Name { get; set; }

        [RServiceProperty("p_nP19FLAG", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Number)]
        public int Flags { get; set; }

        [RServiceProperty("p_nP19STAT", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Number)]
        public int StateID { get; set; }

        [RServiceProperty("p_nP19OBTP", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Number)]
        public decimal TypeID { get; set; }
    }
}
