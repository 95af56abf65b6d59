/*
 * Describes a collection read through the procedure TYPE_MANAGER.Method_Load. The method and type
 * identifiers given to the constructor are exposed as read-only properties bound to p_nMethodID
 * and p_nTypeID.
 */
using QUARATOR.Common;

namespace QUARATOR.Core.Metadata.Internal.Service
{
    [RReadCollection("TYPE_MANAGER.Method_Load", Method = RReadMethod.Procedure)]
    internal class RMethodLoadService : RCollectionServiceAdapter
    {
    
        decimal m_MethodID;
        
        decimal m_TypeDeclarationID;



        /// <summary>
        /// Both identifiers are fixed here and have no setters, so other identifiers need a new
        /// instance.
        /// </summary>
        public RMethodLoadService(decimal methodID, decimal coerceTypeDeclarationID)
            
        {
            
            m_MethodID = methodID;
            
            m_TypeDeclarationID = coerceTypeDeclarationID;
        }

        
        [RServiceProperty("p_nMethodID")]
        public decimal MethodID
        {
            get
            {
                return m_MethodID;
            }
        }

        
        [RServiceProperty("p_nTypeID")]
        public decimal TypeDeclarationID
        {
            get
            {
                return m_TypeDeclarationID;
            }
        }
    }
}
