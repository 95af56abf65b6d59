/*
 * Reads a collection by running the State_Load procedure with a state ID and a type declaration
 * ID. Both values are fixed in the constructor and exposed only through getters.
 */
using QUARATOR.Common;
namespace QUARATOR.Core.Metadata.Internal.Service
{
    [RReadCollection("TYPE_MANAGER.State_Load", Method = RReadMethod.Procedure)]
	class RStateLoadService : RCollectionServiceAdapter
    {
        private decimal m_StateID;
        private decimal m_TypeDeclarationID;

        /// <summary>
        /// The second argument is bound to the p_nTypeID parameter.
        /// </summary>
        public RStateLoadService(decimal stateID, decimal coerceTypeDeclarationID)
        {
            m_StateID = stateID;
            m_TypeDeclarationID = coerceTypeDeclarationID;
        }    
        
        [RServiceProperty("p_nStateID")]
        public decimal StateID
        {
            get { return m_StateID; }
        }

        [RServiceProperty("p_nTypeID")]
        public decimal TypeDeclarationID
        {
            get { return m_TypeDeclarationID; }
        }
    }
}
