/*
 * Describes four read requests against TYPE_MANAGER stored procedures. Each class names its
 * procedure in an RReadCollection attribute. Its read-only properties carry RServiceProperty
 * attributes naming the procedure parameter each one feeds. Values are fixed at construction, so
 * each query needs a new instance.
 */
using QUARATOR.Common;
namespace QUARATOR.Core.Metadata.Internal.Service
{
    [RReadCollection("TYPE_MANAGER.GetAttributeChildren_SRC", Method = RReadMethod.Procedure)]
    internal class RAttributeChildrenLoadService : RCollectionServiceAdapter
	{
		long m_TypeID;
		long m_AttributeID;
        /// <summary>
        /// The constructor takes the attribute ID first and the type ID second, the reverse of the
        /// property order. Swapping the arguments sends each value to the other parameter.
        /// </summary>
        public RAttributeChildrenLoadService(long attributeID, long typeID)
			: base()
		{
			m_AttributeID = attributeID;
			m_TypeID = typeID;
		}
		[RServiceProperty("p_nTypeID")]
		public long TypeID
		{
			get { return m_TypeID; }
		}
		[RServiceProperty("p_nAttributeID")]
		public long AttributeID
		{
			get { return m_AttributeID; }
		}
	}
    [RReadCollection("TYPE_MANAGER.GetAttribute_SRC", Method = RReadMethod.Procedure)]
    internal class RAttributeLoadService : RCollectionServiceAdapter
    {
        long m_TypeID;
        long m_AttributeID;
        /// <summary>
        /// Same argument order as RAttributeChildrenLoadService: attribute ID first, then type ID.
        /// </summary>
        public RAttributeLoadService(long attributeID, long typeID)
            : base()
        {
            m_AttributeID = attributeID;
            m_TypeID = typeID;
        }
        [RServiceProperty("p_nTypeID")]
        public long TypeID
        {
            get { return m_TypeID; }
        }
        [RServiceProperty("p_nAttributeID")]
        public long AttributeID
        {
            get { return m_AttributeID; }
        }
    }


    [RReadCollection("TYPE_MANAGER.Attrib_GetValidationRules_SRC", Method = RReadMethod.Procedure)]
    internal class RAttributeValidationRulesLoadService : RCollectionServiceAdapter
    {
        long m_AttributeID;
        public RAttributeValidationRulesLoadService(long attributeID)
            : base()
        {
            m_AttributeID = attributeID;
        }
        [RServiceProperty("p_nAttributeID")]
        public long AttributeID
        {
            get { return m_AttributeID; }
        }
    }

    [RReadCollectionAttribute("TYPE_MANAGER.Class_GetClassesWhereAsDomain", Method = RReadMethod.Procedure)]
    internal class RClassGetClassesWhereAsDomainLoadService : RCollectionServiceAdapter
    {
        /// <summary>
        /// Keeps the type ID as a decimal, unlike the long IDs of the other requests here, and
        /// binds it to p_nP01TPID.
        /// </summary>
        decimal m_TypeID;
        public RClassGetClassesWhereAsDomainLoadService(decimal typeID)
            : base()
        {
            m_TypeID = typeID;
        }
        [RServicePropertyAttribute("p_nP01TPID")]
        public decimal TypeID
        {
            get { return m_TypeID; }
        }
    }
}
