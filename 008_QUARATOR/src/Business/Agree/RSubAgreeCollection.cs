/*
 * Lists the agreements linked under a base agreement and loads them as soon as the collection is
 * built. Load reads the N58 rows for the base ID in N58TCNT order and turns each non-null N58TGID
 * into an agreement through RBaseAgree.GetAgree.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using QUARATOR.Business.Agree;
using QUARATOR.Collection;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.BankProduct.Product;
namespace QUARATOR.Business.Agree
{
    public class RSubAgreeCollection : ObservableCollection<RBaseAgree>
    {
        RBaseAgree _baseAgree;
        public RSubAgreeCollection(RBaseAgree baseAgree)
        {
            _baseAgree=baseAgree;
            Load();
        }

        /// <summary>
        /// Items are appended without clearing, so a second call adds the same rows again.
        /// </summary>
        public void Load()
        {
            RBaseCommand command = new RBaseCommand(_SQL);
            command.Parameters.Add("ID", _baseAgree.ID);
            using (IDataReader reader = REnvironment.Current.SaveProviderPool.GetProvider().ExecuteReader(command.SQL, command.Parameters))
            {
                while (reader.Read())
                {
                    object _value = reader["N58TGID"];
                    // Rows with a null N58TGID are skipped.
                    if (_value != DBNull.Value)
                    {
                        decimal id = Convert.ToDecimal(_value);
                        RBaseAgree item = RBaseAgree.GetAgree(id);
                        Add(item);
                    }
                }
            }
        }
        static string _SQL = "Select N58TGID from N58  where N58AGID=:ID order by N58TCNT";

    }
}
