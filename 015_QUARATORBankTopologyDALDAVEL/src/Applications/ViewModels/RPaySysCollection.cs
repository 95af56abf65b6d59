/*
 * A string list of the distinct payment system values in column B73PSFL of table B73, sorted
 * ascending. Load() takes a provider from the environment pool. Load(provider) clears the list
 * first, so a reload replaces the values instead of appending to them.
 */
using QUARATOR.Common;

namespace QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels
{
    public class RPaySysCollection : System.Collections.ObjectModel.Collection<string>
    {
        public RPaySysCollection()
        {
        }

        public void Load()
        {
            IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
            Load(provider);
        }
        
        public void Load(IRSaveProvider provider)
        {
            this.Clear();
             string sql = @"SELECT DISTINCT B73PSFL FROM B73 ORDER BY B73PSFL";
             RBaseCommand command = new RBaseCommand(sql); 
            using (IRDataReader reader = provider.ExecuteReader(command.SQL, command.Parameters))
            {
                
                while (reader.Read())
                {
                    string paySys = reader["B73PSFL"].ToString();
                    this.Add(paySys);
                }
            }
        }
    }
}
