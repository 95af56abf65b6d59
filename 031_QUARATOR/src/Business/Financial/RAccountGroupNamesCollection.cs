/*
 * Reads account group rows from table N66 into a shared static list of RAccountType objects, which
 * backs the "account balance" typical documents. The read happens once, on the first access after
 * SQL is initialized. GroupAccountCollection triggers Load lazily. Find and Types both read
 * through that property, so either one can cause the load. Load clears the list, fills ID, Name,
 * PAGN, balance account number, member type and comment from each row, and marks the cache as
 * loaded. Types builds a sorted list of distinct member types on first access and never rebuilds
 * it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using QUARATOR.Common;

namespace QUARATOR.Business.Financial
{

    /// <summary>
    ///   группы типовых групп счетов для поддержки работы функции типовых документов "Баланс счетов".
    /// </summary>
    public static class RAccountGroupNamesCollection
    {
        /// <summary>
        /// Becomes true once Load has run. Until then, if SQL is not initialized, the getter
        /// returns the list as it is (empty at start) without querying.
        /// </summary>
        private static bool _loaded;
        private static List<RAccountType> _groupAccountCollection = new List<RAccountType>();

        /// <summary>
        /// Only rows whose N66ACST is 1 or null are selected, sorted by N66ACNM. The columns
        /// N66ASFL, N66ACTG, N66AUTO and N66FLAG are selected but not read by Load.
        /// </summary>
        private static string sSQL =
            "SELECT N66ACGN, N66MBST, N66ACNM , N66GRN2, N66DSAG,"
            +"N66ASFL, N66ACTG, N66AUTO, "
            +" N66FLAG,N66PAGN FROM N66 WHERE NVL(N66ACST, 1) = 1 "
            +" ORDER BY N66ACNM";

        public static List<RAccountType> GroupAccountCollection
        {
            get
            {
                if (!_loaded && REnvironment.Current.SQLInitialized)
                {
                    Load();
                }
                return _groupAccountCollection;
            }
            private set
            {
                _groupAccountCollection = value;
            }
        }

        private static void Load()
        {
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                //Формирую SQL для запроса.
                RBaseCommand command = new RBaseCommand(sSQL);
                using (IDataReader reader = provider.ExecuteReader(command.SQL, command.Parameters))
                {
                    // The list is cleared rather than replaced, so a reload refills the same
                    // instance and holders of the list see the new contents.
                    _groupAccountCollection.Clear();
                    try
                    {
                        // Each row becomes a new RAccountType. A null column leaves that property
                        // at whatever value the constructor gave it.
                        while (reader.Read())
                        {
                            RAccountType account_type = new RAccountType(true);
                            object obj = reader["N66ACGN"];
                            if (obj != DBNull.Value)
                            {
                                account_type.ID = Convert.ToDecimal(obj);
                            }
                            obj = reader["N66ACNM"];
                            if (obj != DBNull.Value)
                            {
                                account_type.Name = Convert.ToString(obj);
                            }
                            obj = reader["N66PAGN"];
                            if (obj != DBNull.Value)
                            {
                                account_type.PAGN = Convert.ToDecimal(obj);
                            }
                            obj = reader["N66GRN2"];
                            if (obj != DBNull.Value)
                            {
                                account_type.BalanceAccountNumber = Convert.ToString(obj);
                            }
                            obj = reader["N66MBST"];
                            if (obj != DBNull.Value)
                            {
                                account_type.MemberType = Convert.ToInt64(obj);
                            }

                            obj = reader["N66DSAG"];
                            if (obj != DBNull.Value)
                            {
                                account_type.Comment = Convert.ToString(obj);
                            }


                            _groupAccountCollection.Add(account_type);
                        }

                    }
                    catch (Exception ee)
                    {
                        // A failure while reading is shown to the user and not rethrown. Rows
                        // added before the failure stay in the list.
                        REnvironment.Current.ShowExceptionMessage(ee);
                    }
                    finally { reader.Close(); }
                    // Set whether or not reading failed, so the getter does not query again.
                    _loaded = true;
                }
            }
        }

        /// <summary>
        /// Linear search by ID through GroupAccountCollection, loading it first if needed. Returns
        /// null when no group has that ID, including when the list is empty.
        /// </summary>
        public static RAccountType Find(decimal ID)
        {
            foreach (RAccountType type in GroupAccountCollection)
            {
                if (ID == type.ID)
                {
                    return type;
                }
            }

            return null;
        }

        private static List<decimal> _types;


        public static List<decimal> Types
        {
            get
            {
                // Computed only on first access and not refreshed by later loads. Example: member
                // types 3, 1, 3 give the list [1, 3].
                if (_types == null)
                {
                    _types = new List<decimal>();
                    // MemberType is read as Int64 in Load and widened to decimal here.
                    IEnumerable<decimal> types = from p in GroupAccountCollection
                                                 select p.MemberType;
                    foreach (decimal type in (from c in types.Distinct()
                                              orderby c select c))
                    {
                        _types.Add(type);
                    }
                }
                return _types;
            }
        }
    }
}
