/*
 * Carries the inputs for reading a class's attributes through the
 * TYPE_MANAGER.Class_GetAttributes_SRC procedure: a type ID and a load-full flag. The constructor
 * fixes both values, and the properties only have getters, so an instance keeps the same target
 * for its whole life.
 */
using QUARATOR.Common;
namespace QUARATOR.Core.Metadata.Internal.Service
{
    using System;

    [RReadCollection("TYPE_MANAGER.Class_GetAttributes_SRC", Method = RReadMethod.Procedure)]
    internal class RClassAttributesLoadService : RCollectionServiceAdapter
    {
        public RClassAttributesLoadService(Decimal typeID, bool loadFull)
        {
            m_TypeID = typeID;
            // The bool is stored as 1 or 0, so the value marked p_nLoadFull is numeric.
            m_LoadFull = loadFull ? 1 : 0;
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

        private int m_LoadFull;
        /// <summary>
        /// Параметр сервиса m_LoadFull
        /// </summary>
        [RServiceProperty("p_nLoadFull")]
        public int LoadFull
        {
            get { return m_LoadFull; }
        }

        #endregion
    }
}
