/*
 * Holds an id, a plan id and a name as plain mutable values, set either by the three-argument
 * constructor or by the property setters after the parameterless one.
 */
namespace QUARATOR.AnalyticalSign.Models
{
    /// <summary>
    /// 统计标志组
    /// </summary>
    public class cutAnalyticalSingGroup
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public cutAnalyticalSingGroup()
        {

        }

        /// <summary>
        /// 构造函数(ID,预算编号,名称)
        /// </summary>
        /// <param name="id"></param>        
        /// <param name="planId"></param>
        /// <param name="name"></param>
        public cutAnalyticalSingGroup(decimal id, decimal planId, string name)
        {
            // Values are stored exactly as passed, with no range or null check, so a null name or
            // a negative id is kept.
            m_Id = id;
            m_PlanId = planId;
            m_Name = name;
        }

        #region 属性
        /// <summary>
        /// Stays 0 if the parameterless constructor is used and Id is never set.
        /// </summary>
        private decimal m_Id;

        public decimal Id
        {
            get
            {
                return m_Id;
            }
            set
            {
                m_Id = value;
            }
        }

        private decimal m_PlanId;
        public decimal PlanId
        {
            get
            {
                return m_PlanId;
            }
            set
            {
                m_PlanId = value;
            }
        }

        /// <summary>
        /// Null until Name or the three-argument constructor sets it.
        /// </summary>
        private string m_Name;
        public string Name
        {
            get
            {
                return m_Name;
            }
            set
            {
                m_Name = value;
            }
        }

        # endregion
    }
}
