/*
 * Describes a collection read through the procedure TYPE_MANAGER.LoadChildTypes. The type
 * identifier from the constructor is passed as the read-only parameter p_nTypeID.
 */
namespace QUARATOR.Core.Metadata.Internal.Service
{
    using QUARATOR.Common;

    [RReadCollection("TYPE_MANAGER.LoadChildTypes", Method = RReadMethod.Procedure)]
    internal class RTypeChildTypesLoadService : RCollectionServiceAdapter
    {
        decimal m_TypeID;

        public RTypeChildTypesLoadService(decimal typeID)
        {
            m_TypeID = typeID;
        }

        [RServiceProperty("p_nTypeID")]
        public decimal TypeID
        {
            get { return m_TypeID; }
        }
    }
}
