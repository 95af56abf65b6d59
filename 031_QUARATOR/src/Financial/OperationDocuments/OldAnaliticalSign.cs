/*
 * Loads the outdated analytical signs of one operation document into a list, straight from the
 * database. The collection constructor stores the document id and calls Load at once, so a new
 * collection arrives filled. Load uses one pooled provider to run two table-function queries with
 * the same :IDTP value, first the standard signs and then the user signs, and marks each item with
 * IsUser. Each row becomes an OldAnaliticalSign through its VirtLoad, which copies only non-null
 * columns.
 */
using System;
using System.Data;
using QUARATOR.Common;
using System.Collections.Generic;
using QUARATOR.Business.Financial;

namespace QUARATOR.Financial.OperationDocuments
{
    /// <summary>
    /// Класс устаревшего аналитического признака
    /// </summary>
    public class OldAnaliticalSignCollection : List<OldAnaliticalSign>
    {
        /// <summary>
        /// Set only in the constructor; bound to :IDTP in both queries.
        /// </summary>
        private decimal _operDocId;
        public decimal OperDocId
        {
            get { return _operDocId; }
            private set { _operDocId = value; }
        }

        /// <summary>
        /// Load runs before the constructor returns, so a failing query makes construction throw.
        /// </summary>
        public OldAnaliticalSignCollection(decimal operDocId)
        {
            OperDocId = operDocId;
            Load();
        }

        /// <summary>
        /// Rows from both queries must carry the columns ID, SHORTNAME, NAME, DATATYPE and TYPEID
        /// that VirtLoad reads by name.
        /// </summary>
        private static string sSQL = "Select * from  table(ANALITICCOLLECTION.STD_AN_COLL(:IDTP) )";

        /// <summary>
        /// Run second, so user signs follow the standard ones in the list.
        /// </summary>
        private static string sSQL1 = "Select * from  table(ANALITICCOLLECTION.USER_AN_COLL(:IDTP) )";

        /// <summary>
        /// Загрузка коллекции устаревших аналитических признаков
        /// </summary>
        public void Load()
        {
            // Both readers share this provider; each reader is closed before the next command
            // runs.
            using (IRSaveProvider cnn = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                RBaseCommand command = new RBaseCommand(sSQL);
                command.Parameters.Add("IDTP", OperDocId);
                using (IDataReader reader = cnn.ExecuteReader(command.SQL, command.Parameters))
                {
                    // Rows are appended and the list is never cleared, so a second Load call adds
                    // every row again.
                    while (reader.Read())
                    {
                        OldAnaliticalSign item = new OldAnaliticalSign();
                        item.IsUser = false;
                        item.Load(reader);
                        Add(item);
                    }
                }

                RBaseCommand userCommand = new RBaseCommand(sSQL1);
                userCommand.Parameters.Add("IDTP", OperDocId);
                using (IDataReader reader = cnn.ExecuteReader(userCommand.SQL, userCommand.Parameters))
                {
                    while (reader.Read())
                    {
                        OldAnaliticalSign item = new OldAnaliticalSign();
                        item.IsUser = true;
                        item.Load(reader);
                        Add(item);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Тип Устаревшего аналитического признака.
    /// </summary>
    public class OldAnaliticalSign : RObject
    {
        private string _fullName;
        public string FullName
        {
            get { return _fullName; }
            set { _fullName = value; }
        }

        private int _TypeID;
        public int TypeID
        {
            get { return _TypeID; }
            set { _TypeID = value; }
        }

        private int _dataType;
        public int DataType
        {
            get { return _dataType; }
            set { _dataType = value; }
        }

        public bool IsUser { get; set; }

        public OldAnaliticalSign()
        {
        }

        /// <summary>
        /// Columns holding DBNull are skipped, and the property keeps its previous value.
        /// </summary>
        protected override void VirtLoad(IDataRecord rec)
        {
            object val = rec["ID"];
            if (val != DBNull.Value)
            {
                ID = Convert.ToDecimal(val);
            }
            val = rec["SHORTNAME"];
            if (val != DBNull.Value)
            {
                Name = val.ToString();
            }
            val = rec["NAME"];
            if (val != DBNull.Value)
            {
                FullName = val.ToString();
            }
            val = rec["DATATYPE"];
            if (val != DBNull.Value)
            {
                // Convert.ToInt32 rounds a fractional decimal to the nearest even integer, so 2.5
                // gives 2 and 3.5 gives 4, and it throws OverflowException outside the Int32
                // range.
                DataType = Convert.ToInt32(val);
            }
            val = rec["TYPEID"];
            if (val != DBNull.Value)
            {
                TypeID = Convert.ToInt32(val);
            }
        }
    }
}
