/*
 * Carries one class ID to a procedure that reads a collection of type realizations; the ID is
 * fixed by the constructor and exposed read-only as the p_nClassID parameter.
 */
using QUARATOR.Common;

namespace QUARATOR.Core.Metadata.Internal.Service
{
    /// <summary>
    /// 加载类型实现服务
    /// </summary>
    [RReadCollection("TYPE_MANAGER.LoadClassRealizations", Method = RReadMethod.Procedure)]
    class RTypeRealizationsLoadService : RCollectionServiceAdapter 
    {
        private decimal m_TypeID;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="typeID">类型编号</param>
        public RTypeRealizationsLoadService(decimal typeID)
        {
            // The only place the ID is set; TypeID has no setter.
            this.m_TypeID = typeID;
        }

        /// <summary>
        /// 类型编号
        /// </summary>
        [RServiceProperty("p_nClassID")]
        public decimal TypeID
        {
            get { return this.m_TypeID; }
        }
    }
}
