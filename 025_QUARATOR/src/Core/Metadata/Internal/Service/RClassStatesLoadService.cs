/*
 * Holds the type ID marked p_nTypeID for reading a class's states through
 * TYPE_MANAGER.Class_GetStates_SRC. The constructor fixes the ID, and the property has only a
 * getter, so each instance reads one type's states.
 */
using QUARATOR.Common;
namespace QUARATOR.Core.Metadata.Internal.Service
{
    using System;

    [RReadCollection("TYPE_MANAGER.Class_GetStates_SRC", Method = RReadMethod.Procedure)]
    internal class RClassStatesLoadService : RCollectionServiceAdapter
    {
        public RClassStatesLoadService(Decimal typeID)
        {
            m_TypeID = typeID;
        }

        #region External sevice properties

        private Decimal m_TypeID;
        /// <summary>
        /// Параметр сервиса m_TypeID
        /// </summary>
        [RServiceProperty("p_nTypeID")]
        public Decimal TypeID
        {
            get { return m_TypeID; }
        }

        #endregion
    }
}
