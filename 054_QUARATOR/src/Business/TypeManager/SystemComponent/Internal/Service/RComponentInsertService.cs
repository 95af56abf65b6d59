using System;
using System.Data;
using QUARATOR.Common;
using System.ComponentModel;

namespace QUARATOR.Business.TypeManager.SystemComponent.Internal.Service
{
    /// <summary>
    /// Добавляет компонент в базу данных
    /// </summary>

#if DEBUG
    [RServicePropertyAttribute(RGenerateServiceAttribute.PropertyObjectCodeName, "Component_Insert")]
    [RServicePropertyAttribute(RGenerateServiceAttribute.PropertyObjectKindCodeName, "Service")]
    [RServicePropertyAttribute(RGenerateServiceAttribute.PropertyObjectName, "Добавляет компонент в базу данных")] 
#endif
    [RServiceName("COMPONENT_MANAGER.Component_Insert", AutoAddErrorParam = true)]
    internal class RComponentInsertService : RComponentDeleteService
    {
        private decimal m_StateID;
        [RServiceProperty("p_nP18STAT", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Number)]
        public decimal StateID { get { return m_StateID; } set { m_StateID = value; } }

        private string m_sDescription;
        [RServiceProperty("p_sP18DESC", Direction = ParameterDirection.Input, OutDbType = DbParameterType.NVarChar)]
        public string Description { get { return m_sDescription; } set { m_sDescription = value; } }

        private string m_sName;
        [RServiceProperty("p_sP18NAME", Direction = ParameterDirection.Input, OutDbType = DbParameterType.NVarChar)]
        public string Name { get { return m_sName; } set { m_sName = value; } }

        private decimal m_ParentID;
        [RServiceProperty("p_nP18PRID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Number)]
        public decimal CompoundComponentID { get { return m_ParentID; } set { m_ParentID = value; } }

        [RServiceProperty("p_nP18PRTP", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Number)]
        public decimal CompoundComponentTypeID { get; set; }

        private decimal m_TypeID;
        [RServiceProperty("p_nP18OBTP", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Number)]
        public decimal TypeID { get { return m_TypeID; } set { m_TypeID = value; } }

        private int m_nFlags;
        [RServiceProperty("p_nP18FLAG", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Number)]
        public int Flags { get { return m_nFlags; } set { m_nFlags = value; } }
    }
}
