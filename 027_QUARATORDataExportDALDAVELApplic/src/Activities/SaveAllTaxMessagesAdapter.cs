/*
 * Wraps the stored service TAX_DATA_EXCHANGE.SaveAllTaxMessages. It passes four output directory
 * paths and the OPID and PHID values as input parameters. The export activity builds it with the
 * resolved paths and ScriptState values and calls Execute once. The properties expose the fields
 * so that the RServiceProperty attributes can bind them to the service parameters.
 */
using Common = QUARATOR.Common;
using System.Data;
using QUARATOR.Core.OperationEngine;
using Core = QUARATOR.Core;
using Activity = QUARATOR.Activity;
using QUARATOR.Core;


namespace QUARATOR.DataExport.DALDAVEL.Applications.Activities
{
  /// <summary>
  /// Адаптер сервиса TAX_DATA_EXCHANGE.SaveAllTaxMessages
  /// </summary>
 
			[Common.RServiceName("TAX_DATA_EXCHANGE.SaveAllTaxMessages", AutoAddErrorParam = true)]
			public class SaveAllTaxMessagesAdapter : Common.RExecServiceAdapter
			{

				private string m_OpenStringPath;
				
				private string m_CloseStringPath;
				
				private string m_ChangeStringPath;
				
				private string m_ExcerptionsStringPath;
				
				private decimal m_OPID;
				
				private decimal m_PHID;
				
				#region конструктор
				/// <summary>
				/// Arguments are stored as given, with no checks; null or empty paths reach the
				/// service unchanged.
				/// </summary>
				public SaveAllTaxMessagesAdapter(string openStringPath, string closeStringPath, string changeStringPath, string excerptionsStringPath,decimal opid, decimal phid)
				{
					m_OpenStringPath = openStringPath;
					m_CloseStringPath = closeStringPath;
					m_ChangeStringPath = changeStringPath;
					m_ExcerptionsStringPath = excerptionsStringPath;
					
					m_OPID = opid;
					m_PHID = phid; 
				}

				#endregion

				#region свойства
     	/// <summary>
     	/// Each path parameter is an NVarChar2 input with a declared size of 100000000. The p_n
     	/// prefix is kept even though the value is a string.
     	/// </summary>
     	[Common.RServiceProperty("p_nOPENDIRPATH", Direction = ParameterDirection.Input, OutDbType = Common.DbParameterType.NVarChar2, Size = 100000000)]
				public string OpenAccStringPath
				{
					get { return m_OpenStringPath; }
					set { m_OpenStringPath = value; }
				}

     	[Common.RServiceProperty("p_nCLOSEDIRPATH", Direction = ParameterDirection.Input, OutDbType = Common.DbParameterType.NVarChar2,Size = 100000000)]
				public string CloseAccStringPath
				{
					get { return m_CloseStringPath; }
					set { m_CloseStringPath = value; }
				}

     	[Common.RServiceProperty("p_nCHANGEDIRPATH", Direction = ParameterDirection.Input, OutDbType = Common.DbParameterType.NVarChar2,Size = 100000000)]
				public string ChangeAccStringPath
				{
					get { return m_ChangeStringPath; }
					set { m_ChangeStringPath = value; }
				}
				
				  
     	[Common.RServiceProperty("p_nEXCERPTIONDIRPATH", Direction = ParameterDirection.Input, OutDbType = Common.DbParameterType.NVarChar2,Size = 100000000)]
				public string ExcerptionsStringPath
				{
					get { return m_ExcerptionsStringPath; }
					set { m_ExcerptionsStringPath = value; }
				}
				
				
				 
       	/// <summary>
       	/// OPID and PHID travel as Number parameters. The activity supplies them from ScriptState,
       	/// with PHID cast to decimal.
       	/// </summary>
       	[Common.RServiceProperty("p_nOPID", Direction = ParameterDirection.Input, OutDbType = Common.DbParameterType.Number)]
		  	public decimal OPID
		  		{
		    	get { return m_OPID; }
		    	set { m_OPID = value; }
		  		}

       	[Common.RServiceProperty("p_nPHID", Direction = ParameterDirection.Input, OutDbType = Common.DbParameterType.Number)]
		  	public decimal PHID
		  		{
		    	get { return m_PHID; }
		    	set { m_PHID = value; }
		  		}
				
				#endregion
			}
 
} // namespace QUARATOR.DataExport.DALDAVEL.Applications.Activities
