/*
 * Moves contact info type definitions between the database and XML. GetXMLClobContent queries a
 * database function for the type's ID and returns its CLOB as text. It returns an empty string
 * when no row or a DB null comes back. SaveFromXML sends a node's outer XML to a procedure through
 * the service class below and returns the ID it outputs, raising an error the procedure reports.
 */
using System.Xml;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Business.Address.Services
{
	internal class RContactInfoTypeXML
	{
		public RContactInfoTypeXML(RContactInfoType contactInfoType)
		{
			ContactInfoType = contactInfoType;
		}

		public RContactInfoType ContactInfoType { get; set; }

		public string GetXMLClobContent()
		{
			string result = string.Empty;
			string q = "select CONTACT.ContactInfoType_GetXML(:nTEID).GetClobVal() AS VAL from DUAL";
			IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
			RBaseCommand cmd = new RBaseCommand(q);
			cmd.Parameters.Add("nTEID", ContactInfoType.ID);
			// The using block disposes the reader whether or not a row is read.
			using(IDataReader r = provider.ExecuteReader(cmd.SQL, cmd.Parameters))
			{
				if(r.Read())
				{
					object resultCandidate = r["VAL"];
					if (resultCandidate != System.DBNull.Value)
					{
						result = resultCandidate.ToString();
					}
				}
			}
			return result;
		}

		public decimal SaveFromXML(XmlNode node, IRSaveProvider provider)
		{
			RLoadFromXMLContactInfoTypeService service = new RLoadFromXMLContactInfoTypeService(node.OuterXml);
			service.Execute(provider);
			// An exception is thrown only when the procedure returns a non-empty error. A null or
			// empty string counts as success, and TEID is returned.
			if (service.Error != null && service.Error.Length > 0)
			{
				throw new RGeneralException(service.Error, service.ErrorParam);
			}
			else
			{
				return service.TEID;
			}
		}
	}

	[RServiceName("CONTACT.ContactInfoType_SaveFromCbXML", AutoAddErrorParam = false)]
	internal class RLoadFromXMLContactInfoTypeService : RExecServiceAdapter
	{
		public RLoadFromXMLContactInfoTypeService(string clobContent)
		{
			ClobContent = clobContent;
		}

		[RServiceProperty("p_sCLOB")]
		public string ClobContent { get; set; }
		[RServiceProperty("p_nTEID", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Number)]
		public decimal TEID { get; set; }
		[RServiceProperty("p_sError", Direction = ParameterDirection.Output, OutDbType = DbParameterType.VarChar, Size = 32000)]
		public string Error { get; set; }
		[RServiceProperty("p_sErrorParam", Direction = ParameterDirection.Output, OutDbType = DbParameterType.VarChar, Size = 32000)]
		public string ErrorParam { get; set; }
	}
}
