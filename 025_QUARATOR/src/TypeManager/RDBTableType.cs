/*
 * Represents one database table as a sealed, already-loaded type with no child types. Its name
 * comes from a row of the user-table list, and its ID comes from a process-wide counter rather
 * than from the table. Columns are fetched lazily from TYPE_MANAGER.GetTableColumns and cached
 * until ResetColumns or a refresh, and the DDL text is built from those columns.
 */
using System;
using System.Text;
using System.Data;

using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.TypeManager;

namespace QUARATOR.TypeManager
{
	internal class RDBTableType : RBaseDBTableType, IDBTableType
	{
		/// <summary>
		/// Static counter shared by all instances; each load takes the next value, so IDs depend on
		/// load order within the process.
		/// </summary>
		private static decimal g_PseudoColumnID = 1;

		private RDBTableColumnCollection m_Columns;

		public RDBTableType()
			: base(true)
		{
		}

		protected override void Initialize()
		{
			base.Initialize();
			_IsLoad = true;
			IsSealed = true;
		}

		#region props

		public IDBTableColumnCollection Columns
		{
			get
			{
				return GetColumns();
			}
		}

		#endregion //props

		protected override void OnRefresh()
		{
			base.OnRefresh();
			ResetColumns();
		}

		private string GetDDL()
		{
			StringBuilder sbld = new StringBuilder(1000);
			// For example, a table "orders" with a mandatory Number column "amount" of MaxLength
			// 10 and Scale 2 yields the header "CREATE OR REPLACE TABLE ORDERS" and the line
			// "\tAMOUNT\t\tNumber(10,2)\tNOT NULL".
			sbld.AppendLine("CREATE OR REPLACE TABLE " + this.Name.ToUpper());
			sbld.AppendLine("(");
			bool isFirst = true;
			foreach (IDBTableColumn column in Columns)
			{
				// A comma and line break go before every column except the first, so no trailing
				// comma is left.
				if (!isFirst)
				{
					sbld.AppendLine(",");
				}
				sbld.Append(string.Format("\t{0}\t\t{1}", column.Name.ToUpper(), column.OracleDataType.ToString()));
				// Only Varchar2 and Number get a size in parentheses; every other type is written
				// bare.
				switch (column.OracleDataType)
				{
					case OracleDataType.Varchar2:
					case OracleDataType.Number:
						sbld.Append(string.Format("({0}", column.MaxLength));
						if (column.OracleDataType == OracleDataType.Number)
						{
							if (column.Scale != null)
							{
								sbld.Append(string.Format(",{0}", column.Scale.Value));
							}
						}
						sbld.Append(")");
						break;
				}
				if (column.IsMandatory)
				{
					sbld.Append("\tNOT NULL");
				}
				isFirst = false;
			}
			sbld.AppendLine(string.Empty);
			sbld.AppendLine(")");
			return sbld.ToString();
		}

		public string DDL
		{
			get
			{
				return GetDDL();
			}
		}

		public void ResetColumns()
		{
			// Dropping the cache makes the next Columns read query the database again.
			m_Columns = null;
			NotifyPropertyChanged("Columns");
		}

		private RDBTableColumnCollection GetColumns()
		{
			RDBTableColumnCollection ret = m_Columns;
			if (ret == null)
			{
				ret = new RDBTableColumnCollection();
				// A new table has no stored columns, so an empty collection is cached for it.
				if (!New)
				{
					using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
					{
						string query = "select COL_NAME,COL_TYPE,COL_LENGTH,COL_PRECISION,COL_ISNULL,COL_DEFAULTVALUE from table(TYPE_MANAGER.GetTableColumns(:TABL))";
						RBaseCommand cmd = new RBaseCommand(query);
						cmd.Parameters.Add("TABL", Name);
						using (IDataReader reader = provider.ExecuteReader(cmd.SQL, cmd.Parameters))
						{
							while (reader.Read())
							{
								RDBTableColumn column = new RDBTableColumn(this);
								column.Load(reader);
								ret.Add(column);
							}
						}
					}
				}
				m_Columns = ret;
			}

			return ret;
		}

		protected override ITypeCollection GetChildren()
		{
			return new RTypeCollection();
		}

		public override bool HasChildren
		{
			get
			{
				return false;
			}

		}

		protected override void VirtLoad(IDataRecord reader)
		{
			// Takes the next pseudo ID, so reloading the same table gives it a different ID.
			SetID(g_PseudoColumnID++);
			Name = reader.GetString(0);
			Description = "Таблица " + Name;
			// The parent is always the BaseTable standard type, whatever the row contains.
			ParentTypeID = (long)RObjectStandardTypes.BaseTable;
			if (IsEditMode)
			{
				SavedPropColl.SetDinProp(this);
			}
		}
	}
}
