/*
 * Defines a cacheable metadata type whose Initialize tags it with the BaseDBTable standard type
 * and whose children are the user tables reported by the database. GetChildren queries
 * TYPE_MANAGER.GetUserTables through a pooled provider and builds one RDBTableType per row, and
 * each one loads itself from the reader.
 */
using System.Data;

using QUARATOR.Common;
using QUARATOR.BusinessFactory;
using QUARATOR.Core;
using QUARATOR.Business.TypeManager;

namespace QUARATOR.TypeManager
{
    [RBusinessFactoryCacheable]
    
	internal class RBaseDBTableType : RMetadataType
	{
		public RBaseDBTableType()
		{
		}

		public RBaseDBTableType(bool loaded)
			: base(loaded)
		{
		}

        /// <summary>
        /// Создать экземпляр бизнес-объекта при редактировании.
        /// </summary>
        /// <param name="id">ID бизнес-объекта.</param>
        public RBaseDBTableType(decimal id, bool editMode)
            : base(id, editMode)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            SetTypeID(RObjectStandardTypes.BaseDBTable);
        }

        protected override ITypeCollection GetChildren()
        {
            // A new collection is built and the database is queried on every call; nothing is
            // cached here.
            RTypeCollection lst = new RTypeCollection();
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                string query = "select COLUMN_VALUE from table (TYPE_MANAGER.GetUserTables)";
                RBaseCommand cmd = new RBaseCommand(query);
                using (IDataReader reader = provider.ExecuteReader(cmd.SQL, cmd.Parameters))
                {
                    while (reader.Read())
                    {
                        RDBTableType res = new RDBTableType();
                        // Each row has one column, COLUMN_VALUE, and RDBTableType.VirtLoad reads
                        // the table name from ordinal 0.
                        res.Load(reader);
                        lst.Add(res);
                    }
                }
            }
            return lst;
        }
    }
}
