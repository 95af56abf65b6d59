/*
 * Maps the stored service XML_DATA_EXPORT.ExportAccounts to a class. XmlFileText is declared as an
 * NVarChar2 output parameter, so after Execute it holds the account XML that
 * RExportAccountsActivity writes to disk.
 */
using Common = QUARATOR.Common;
using System.Data;

namespace QUARATOR.DataExport.DALDAVEL.Applications.Activities
{
      /// <summary>
  /// Адаптер сервиса XML_DATA_EXPORT.ExportAccounts
  /// </summary>  
  [Common.RServiceName("XML_DATA_EXPORT.ExportAccounts", AutoAddErrorParam = true)]
  public class RABSExportAccountsAdapter : Common.RExecServiceAdapter
  {

    private string m_XmlFileText;

    public RABSExportAccountsAdapter()
    {
    }

    [Common.RServiceProperty("p_xmlFileText", Direction = ParameterDirection.Output, OutDbType = Common.DbParameterType.NVarChar2)]
    public string XmlFileText
    {
      get { return m_XmlFileText; }
      set { m_XmlFileText = value; }
    }
  }
}
