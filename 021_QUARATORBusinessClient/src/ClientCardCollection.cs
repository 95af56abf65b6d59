/*
 * Builds the list of card objects that belong to one client, filled in the constructor. The
 * constructor stores the client's ID and then calls the parameterless Load. That Load borrows a
 * provider from the environment pool and passes it to the provider-taking Load. The second Load
 * reads ids from B31 for that client and asks the business object factory for an ICard per id.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Business.Card;
using QUARATOR.Business.Core;
using QUARATOR.Common;

namespace QUARATOR.Business.Client
{
    public class ClientCardCollection : List<ICard>
    {
        public ClientCardCollection(INatural client)
        {
            // ClientID must be set before Load because the query binds it as p_nCLID.
            ClientID = client.ID;
            Load();
        }
        
        private Decimal ClientID { get; set; }

        private void Load(IRSaveProvider pConnection)
        {
            #region SQL
            String sql = "SELECT b31obid FROM B31 WHERE B31CLID=:p_nCLID";
            #endregion

            RBaseCommand command = new RBaseCommand(sql);
            command.Parameters.Add("p_nCLID", ClientID);
            
            using (IRDataReader reader = pConnection.ExecuteReader(command.SQL
                , command.Parameters))
            {
                // All matching rows are fetched into a DataTable first, and card objects are then
                // created from that table.
                var dt = reader.FetchInDataTable(Int32.MaxValue);

                using (var enumerator = new System.Data.DataTableReader(dt))
                {
                    while (enumerator.Read())
                    {
                        var card = BusinessFactory.RBusinessObjectFactory.Current.GetObject(Convert.ToDecimal(enumerator["b31obid"])
                            , typeof(ICard)) as ICard;

                        base.Add(card);
                    }
                }
            }
        }

        private void Load()
        {
            using (IRSaveProvider pConnection = Common.REnvironment.Current.SaveProviderPool.GetProvider())
                Load(pConnection);
        }
    }
}
