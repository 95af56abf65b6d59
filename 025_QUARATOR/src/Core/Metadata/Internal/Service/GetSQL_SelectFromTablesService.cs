/*
 * Gathers the inputs for TYPE_MANAGER.GetSQL_SelectFromTables in the constructor: the type's ID,
 * its attribute IDs joined into one string, and the object-ID flag. SQL is the property marked as
 * the return value.
 */
using QUARATOR.Common;
using System.Data;
namespace QUARATOR.Core.Metadata.Internal.Service
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;
	using QUARATOR.Business.TypeManager;

    [RServiceName("TYPE_MANAGER.GetSQL_SelectFromTables", AutoAddErrorParam = false)]
    internal class GetSQL_SelectFromTablesService : RExecServiceAdapter
    {
		public GetSQL_SelectFromTablesService(IMetadataType type, ICollection<IAttribute> attribList, bool includeObjectIDCondition)
		{
			ClassID = type.ID;
			IncludeObjectIDCondition = includeObjectIDCondition;
			// A null or empty list leaves AttributeListSerialization null, not an empty string.
			if (attribList != null && attribList.Count > 0)
			{
				StringBuilder sb = new StringBuilder();
				foreach (IAttribute item in attribList)
				{
					// The separator goes before every ID except the first, so IDs 5 and 12 give
					// "5;12".
					if (sb.Length > 0)
						sb.Append(";");
					// Each ID passes through Convert.ToInt64, so the list holds only integer text.
					sb.Append(Convert.ToInt64(item.ID));
				}
				AttributeListSerialization = sb.ToString();
			}
		}

		[RServiceProperty("p_nP01TPID")]
		public decimal ClassID { get; set; }

        [RServiceProperty("p_sAttributeIDs")]
		public string AttributeListSerialization { get; set; }

        [RServiceProperty("p_nIncludeObjectIDCondition", OutDbType = DbParameterType.Decimal)]
		public bool IncludeObjectIDCondition { get; set; }

		// выходные параметры
		[RServiceProperty("p_Result", Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.String, Size = 32000)]
		public string SQL { get; private set; }
	}
}
