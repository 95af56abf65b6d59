/*
 * Holds the single type ID marked p_nTypeID for reading a class's audit rules through
 * TYPE_MANAGER.Class_GetAuditRules_SRC. The constructor sets it once, and it is read-only
 * afterwards.
 */
using QUARATOR.Common;
namespace QUARATOR.Core.Metadata.Internal.Service
{
	using System;

    [RReadCollection("TYPE_MANAGER.Class_GetAuditRules_SRC", Method = RReadMethod.Procedure)]
    internal class RClassAuditRulesLoadService : RCollectionServiceAdapter
    {
		public RClassAuditRulesLoadService(Decimal typeID)
		{
			m_TypeID = typeID;
		}

		#region External sevice properties
		
		private Decimal m_TypeID;
		/// <summary>
		/// Параметр сервиса m_TypeID
		/// </summary>
		[RServiceProperty("p_nTypeID")]
		public Decimal TypeID
		{
			get { return m_TypeID; }
		}
	
		#endregion
	}
}
