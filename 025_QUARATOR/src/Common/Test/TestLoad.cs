/*
 * Test helper that runs TYPICAL_OPERATION.GetPhaseXAML for the given nPHTP value through a pooled
 * provider and reads the first column as a string when it is not null.
 */
using System.Linq;
using System.Text;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Core;
using QUARATOR.Core;
using QUARATOR.Foundation;
using QUARATOR.Common;

namespace QUARATOR.Common.Test
{
	class TestLoad
	{
		public void Load(decimal nPHTP)
		{
			string strSQL = "select (TYPICAL_OPERATION.GetPhaseXAML(:nPHTP, NULL, NULL, NULL)) from dual";
			using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
			{
				RBaseCommand com = new RBaseCommand(strSQL);
				com.Parameters.Add("nPHTP", nPHTP);
				using (IRDataReader dr = provider.ExecuteReader(com.SQL, com.Parameters))
				{
					// All rows are buffered into a DataTable first; the using blocks dispose the
					// provider and both readers.
					var dt = dr.FetchInDataTable(int.MaxValue);
					using (var dtReader = new System.Data.DataTableReader(dt))
					{
						if (dtReader.Read() && !dtReader.IsDBNull(0))
						{
							var rm = dtReader.GetString(0);
						}
					}
				}
			}
		}
	}
}
