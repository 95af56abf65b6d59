/*
 * Reads data through a save provider using the service name and converted parameters, then returns
 * the resulting dynamic collection as saved-param entries by first storing it as ref-cursor
 * parameters.
 */
namespace QUARATOR.Common
{
    /// <summary>
    /// 查询服务类型的基类
    /// </summary>
    public class RBaseReadServiceAdapter : RServiceAdapter
    {
        public RBaseReadServiceAdapter()
        { }

        public RBaseReadServiceAdapter(string servicename)
            : base(servicename, false)
        { }

        /// <summary>
        /// 执行查询
        /// </summary>
        /// <param name="provider">使用物理session查询业务数据库</param>
        protected internal RDynamicPropertyCollection BaseRead(IRSaveProvider provider)
        {
            // The as cast yields null instead of throwing when the provider returns another type.
            return  provider.GetObject(ServiceName, ConvertToSP(Parameters)) as RDynamicPropertyCollection;
        }

        /// <summary>
        /// 将查询结果动态集合转换为SavedParam集合
        /// </summary>
        /// <param name="provider">使用物理session查询业务数据库</param>
        public ISavedParamCollection ReadAsParam(IRSaveProvider provider)
        {
            // Must run before the conversion below, which reads the RefCursorParameters set here.
            SetRefCursorParameters(BaseRead(provider));
            return ConvertToSP(RefCursorParameters);
        }
    }
}
