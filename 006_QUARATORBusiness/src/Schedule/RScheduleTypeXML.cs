/*
 * Moves a schedule type into and out of XML through the database. GetXMLClobContent runs a query
 * that turns the type's ID into an XML text, and SaveFromXML sends an XML node to a stored
 * procedure and returns the object ID that the procedure reports. RLoadFromXMLScheduleTypeService
 * maps that procedure's input CLOB and its output ID and error parameters.
 */
using System;
using System.Linq;
using System.Data;
using QUARATOR.Common;
using System.Xml;

namespace QUARATOR.Business.Schedule
{
	internal class RScheduleTypeXML
	{
		public RScheduleTypeXML(RScheduleType scheduleType)
		{
			ScheduleType = scheduleType;
		}

		public RScheduleType ScheduleType { get; set; }

		/// <summary>
		/// Gets its own provider from the pool instead of taking one as an argument.
		/// </summary>
		public String GetXMLClobContent()
		{
			String result = String.Empty;
			// The Oracle function returns XMLType, and GetClobVal turns it into a CLOB so the
			// reader can return it as text. DUAL yields exactly one row.
			String sql = "select OBJECT_SCHEDULE.ScheduleType_ToXML(:nOBID).GetClobVal() AS VAL from DUAL";
			IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
			RBaseCommand cm = new RBaseCommand(sql);
			cm.Parameters.Add("nOBID", ScheduleType.ID);
			using (IDataReader dr = provider.ExecuteReader(cm.SQL, cm.Parameters))
			{
				if (dr.Read())
				{
					object valObj = dr["VAL"];
					// Returns an empty string both when no row is read and when the value is
					// DBNull.
					result = (valObj != DBNull.Value) ? valObj.ToString() : String.Empty;
				}
			}
			return result;
		}

		/// <summary>
		/// Uses the caller's provider, so the call runs on whatever connection that provider holds.
		/// </summary>
		public Decimal SaveFromXML(XmlNode node, IRSaveProvider provider)
		{
			// OuterXml includes the node's own element and attributes, not only its children.
			RLoadFromXMLScheduleTypeService svc = new RLoadFromXMLScheduleTypeService(node.OuterXml);
			svc.Execute(provider);
			// Any non-empty error text from the procedure becomes an RGeneralException carrying
			// the error parameter. The ID is returned only when no error is reported.
			if (!String.IsNullOrEmpty(svc.Error))
			{
				throw new RGeneralException(svc.Error, svc.ErrorParam);
			}
			return svc.OBID;
		}
	}

	[RServiceName("OBJECT_SCHEDULE.ScheduleType_SaveFromClobXML", AutoAddErrorParam = false)]
	internal class RLoadFromXMLScheduleTypeService : RExecServiceAdapter
	{
		public RLoadFromXMLScheduleTypeService(String clobContent)
		{
			ClobContent = clobContent;
		}

		[RServiceProperty("p_sCLOB")]
		public String ClobContent { get; set; }

		[RServiceProperty("p_nOBID", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Int32)]
		public Decimal OBID { get; set; }

		/// <summary>
		/// Error and ErrorParam are output VarChar parameters of size 32000. SaveFromXML reads them
		/// after Execute.
		/// </summary>
		[RServiceProperty("p_sError", Direction = ParameterDirection.Output, OutDbType = DbParameterType.VarChar, Size = 32000)]
		public String Error { get; set; }

		[RServiceProperty("p_sErrorParam", Direction = ParameterDirection.Output, OutDbType = DbParameterType.VarChar, Size = 32000)]
		public String ErrorParam { get; set; }
	}
}
