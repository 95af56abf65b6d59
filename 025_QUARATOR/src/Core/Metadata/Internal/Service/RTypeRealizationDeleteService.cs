/*
 * Declares the parameter sets for five type-realization stored procedures, each named in its
 * RServiceName attribute, and every RServiceProperty attribute pairs a property with a procedure
 * parameter name. The get-next-ID service sends the standard flag as 1 or 0 and receives the new
 * ID through an output parameter. The delete service carries the realization ID as an input-output
 * parameter. The insert service inherits that ID and adds the remaining fields. The update service
 * inherits the whole insert set unchanged, so it sends the same parameters to a different
 * procedure.
 */
using System;
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.Core.Metadata.Internal.Service
{
    /// <summary>
    /// 获取类型实现编号
    /// </summary>
    [RServiceName("TYPE_MANAGER.ClassRealization_GetNextID", AutoAddErrorParam = false)]
    class RGetNextClassRealizationIDService : RExecServiceAdapter 
    {
        /// <summary>
        /// Holds the flag as 1 or 0 rather than as a bool; it is fixed in the constructor and read
        /// only through Standard.
        /// </summary>
        private int m_nStandard = 0;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="standard"></param>
        public RGetNextClassRealizationIDService(bool standard)
        {
            // true becomes 1 and false becomes 0; no other value can be stored.
            this.m_nStandard = standard ? 1 : 0;
        }

        /// <summary>
        /// 是否标准
        /// </summary>
        [RServiceProperty("p_nStandard")]
        public int Standard
        {
            // Read-only: the value is an input, so no setter exists.
            get { return this.m_nStandard; }
        }

        /// <summary>
        /// Stays 0 until the output parameter's value is written back through the setter below.
        /// </summary>
        private decimal m_nClassRealizationID=0;
        /// <summary>
        /// 下一个编码
        /// </summary>
        [RServiceProperty("p_nP13TBID", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Number)]
        public decimal ClassRealizationID
        {
            get { return this.m_nClassRealizationID; }
            // The setter is what lets the output value be stored after the call; Standard has none
            // because it only goes in.
            set { this.m_nClassRealizationID = value; }
        }
    }

    /// <summary>
    /// 删除类型的服务
    /// </summary>
    [RServiceName("TYPE_MANAGER.ClassRealization_Delete", AutoAddErrorParam = true)]
    class RTypeRealizationDeleteService : RExecServiceAdapter 
    { 
        /// <summary>
        /// 构造函数
        /// </summary>
        public RTypeRealizationDeleteService()
        {
        }

        /// <summary>
        /// 类型实现编号
        /// </summary>
        [RServiceProperty("p_nP13TBID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
        public decimal ClassRealizationID
        {
            // Input-output, so one property both sends the ID and holds the value that comes back;
            // the insert and update services inherit this same parameter.
            get;
            set;
        }
    }

    

    /// <summary>
    /// 插入类型的服务
    /// </summary>
    [RServiceName("TYPE_MANAGER.ClassRealization_Insert", AutoAddErrorParam = true)]
    class RTypeRealizationInsertService : RTypeRealizationDeleteService 
    {
        /// <summary>
        /// 父类型实现编号
        /// </summary>
        [RServiceProperty("p_nP13PRID")]
        public decimal ParentClassRealizationID
        {
            // Like the other decimal properties here, it is 0 if never assigned.
            get;
            set;
        }

        /// <summary>
        /// 类编号
        /// </summary>
        [RServiceProperty("p_nP13TPID")]
        public decimal ClassID
        {
            get;
            set;
        }

        /// <summary>
        /// 数据库表名
        /// </summary>
        [RServiceProperty("p_sP13NAME")]
        public string TableName
        {
            // Null if never assigned.
            get;
            set;
        }

        /// <summary>
        /// 自定义属性
        /// </summary>
        [RServiceProperty("p_nP13FLAG")]
        public int Flags
        {
            // The only int among these fields; the numeric IDs are decimal.
            get;
            set;
        }

        /// <summary>
        /// 类型编号
        /// </summary>
        [RServiceProperty("p_nP13TYPE")]
        public decimal TypeID
        {
            get;
            set;
        }

        /// <summary>
        /// 类型描述
        /// </summary>
        [RServiceProperty("p_sP13DESC")]
        public string Description
        {
            get;
            set;
        }

        /// <summary>
        /// 是否传递属性到子结点
        /// </summary>
        [RServiceProperty("p_nForwardToChildren")]
        public decimal ForwardToChildren
        {
            // A decimal flag rather than a bool, so callers pass a number, e.g. 1 or 0.
            get;
            set;
        }
    }

    /// <summary>
    /// 更新类型的服务
    /// </summary>
    [RServiceName("TYPE_MANAGER.ClassRealization_Update", AutoAddErrorParam = true)]
    class RTypeRealizationUpdateService : RTypeRealizationInsertService 
    {
    }
}
