/*
 * Describes one call to REPORT_MANAGER.GenerateReport2CLOB. ReportName and the serialized
 * parameter collection feed the p_sShortName and p_sParameters inputs, and LargeObjectID takes the
 * p_nClobID output. Parameters is marked non-service, so the collection reaches the call only in
 * serialized form.
 */
using System.Data;
using QUARATOR.Collection.Builder;
using QUARATOR.Common;

namespace QUARATOR.TypeManager.Report.Service
{
   [RServiceNameAttribute("REPORT_MANAGER.GenerateReport2CLOB", AutoAddErrorParam = false)]
   internal class RGenerateReport2CLOBService : RExecServiceAdapter
   {
      private string m_sReportName;
      /// <summary>
      /// Stays zero until the output value is assigned through LargeObjectID's setter.
      /// </summary>
      private decimal m_nLargeObjectID;

      private CydaLixParameterCollection m_Parameters;

      public RGenerateReport2CLOBService(string reportName, CydaLixParameterCollection parameters)
      {
         m_sReportName = reportName;
         // The collection is stored as given, so later edits to it still reach the serialized
         // input.
         m_Parameters = parameters;
      }

      [RNonServicePropertyAttribute()]
      public CydaLixParameterCollection Parameters
      {
         get
         {
            return m_Parameters;
         }
      }

      [RServicePropertyAttribute("p_sShortName")]
      public string ReportName
      {
         get
         {
            return m_sReportName;
         }
      }

      [RServicePropertyAttribute("p_sParameters")]
      private string ReportParameters
      {
         get
         {
            // Serializes on every read, which needs a non-null collection from the constructor.
            return Parameters.GetSerializedFormat();
         }
      }

      /// <summary>
      /// Filled from the numeric output parameter after the call: the ID of the CLOB that holds
      /// the result, not the CLOB itself.
      /// </summary>
      [
         RServicePropertyAttribute("p_nClobID",
         Direction = ParameterDirection.Output,
         OutDbType = DbParameterType.Decimal)
      ]
      public decimal LargeObjectID
      {
         get
         {
            return m_nLargeObjectID;
         }
         // Only code in this assembly can write the output ID.
         internal set
         {
            m_nLargeObjectID = value;
         }
      }
   }
}
