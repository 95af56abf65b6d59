/*
 * Two service descriptions keyed by a type ID sent as p_nTypeID: a procedure call that returns
 * child type IDs, and an executed clean-up call. LoadingThread uses the first to list the target
 * types and runs the second before refilling each type.
 */
using System;
using QUARATOR.Common;

namespace QUARATOR.ViewModel.TypeManager.Internal.Services
{
    [RReadCollection("TYPE_MANAGER.GetChildTypesWithDopInfo", Method = RReadMethod.Procedure)]
    class RGetChildTypesWithDopInfoLoadService : RCollectionServiceAdapter
    {
        public RGetChildTypesWithDopInfoLoadService(decimal typeID)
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

    /// <summary>
    /// For this call, the error parameter is not added automatically.
    /// </summary>
    [RServiceName("TYPE_MANAGER.AttributeRealization_CleanUp", AutoAddErrorParam = false)]
    class RAttributeRealizationCleanUpService : RExecServiceAdapter
    {
        public RAttributeRealizationCleanUpService(Int64 typeID)
        {
            TypeID = typeID;
        }

        [RServiceProperty("p_nTypeID")]
        public Int64 TypeID
        {
            get;
            set;
        } 
    }
}
