/*
 * Describes a collection-reading call to the stored procedure
 * TYPE_MANAGER.FillAutoDopInfoAttributes, with the type ID passed as parameter p_nTypeID;
 * FillCategories reads the category rows it returns.
 */
using QUARATOR.Common;

namespace QUARATOR.ViewModel.TypeManager.Internal.Services
{
    [RReadCollection("TYPE_MANAGER.FillAutoDopInfoAttributes", Method = RReadMethod.Procedure)]
    class RFillAutoDopInfoAttributesLoadService : RCollectionServiceAdapter
    {
        public RFillAutoDopInfoAttributesLoadService(decimal typeID)
        {
            m_TypeID = typeID;
        }

        private decimal m_TypeID;
        
        [RServiceProperty("p_nTypeID")]
        public decimal TypeID
        {
            get
            {
                return m_TypeID;
            }
        } 
    }
}
