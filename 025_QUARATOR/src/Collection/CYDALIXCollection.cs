/*
 * Holds the rows a report query reads into a DataTable as observable row wrappers, which also
 * enumerate as named values. Each fill goes through StartFilling, Run and FinishFilling: the
 * running fill is stopped, a new process executes with errors captured, then the process is
 * dropped, the collection is refilled with one wrapper per table row, and CollectionFilled is
 * raised. Fill runs on the calling thread and then throws any captured error, while AsyncFill runs
 * the query on a pool thread. Rows added to or deleted from the table outside a fill are mirrored
 * here.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection.Builder;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Collection
{
	/// <summary>
	/// Коллекция строк, прочитанных SQL-запросом отчета через соединение программы.
	/// </summary>
	public class CYDALIXCollection : ObservableCollectionWithViewFactory<CYDALIXDataRowWrapper>, INamedValueCollection, IDisposable
	{
		private readonly CydaLixReport m_Report;
		private readonly IExpression m_Expression;
		private CydaLixQuery m_SqlQuery;
		private DataTable m_SourceTable;
		private DataTable m_SchemaTable;
		private PropertyDescriptorCollection m_Properties;
		private RCollectionFillingProcess m_FillingProcess;
		private RAsyncCollectionState m_State;
		private Exception m_FillException;
		private int m_nMaxRecordsFetchAtTime;
		private double m_nMaxRows = double.NaN;

		/// <summary>
		/// Заполнение начато
		/// </summary>
		public event EventHandler CollectionFillStarted;

		/// <summary>
		/// Заполнение завершено (успешно или с ошибкой, см. FillException)
		/// </summary>
		public event EventHandler CollectionFilled;

		/// <summary>
		/// Изменены значения строки
		/// </summary>
		public event EventHandler RowsUpdated;

		/// <summary>
		/// The chained constructor reads the SQL expression from the report; the report is then
		/// kept and its short name taken.
		/// </summary>
		public CYDALIXCollection(CydaLixReport report)
			: this(report != null ? report.SqlExpression : null)
		{
			m_Report = report;
			if (report != null)
				Name = report.ShortName;
		}

		public CYDALIXCollection(IExpression expression)
			: this(expression, null)
		{
		}

		public CYDALIXCollection(IExpression expression, IEnumerable<INamedValue> parameters)
		{
			m_Expression = expression;
			// An expression that is not an RExpression gives a query with no text.
			m_SqlQuery = new CydaLixQuery(expression as RExpression);
			if (parameters != null)
				AddParamValues(parameters);
		}

		public string Name { get; set; }

		public CydaLixReport Report
		{
			get { return m_Report; }
		}

		public CydaLixQuery SqlQuery
		{
			get { return m_SqlQuery; }
		}

		public CydaLixParameterCollection Parameters
		{
			get { return m_SqlQuery.Parameters; }
		}

		private ISqlQueryExpression SqlExpression
		{
			get { return m_Expression as ISqlQueryExpression; }
		}

		public string ObjectIDColumnName
		{
			get { return SqlExpression != null ? SqlExpression.ObjectIDColumnName : null; }
		}

		public string ObjectNameColumnName
		{
			get { return SqlExpression != null ? SqlExpression.ObjectNameColumnName : null; }
		}

		public string TypeIDColumnName
		{
			get { return SqlExpression != null ? SqlExpression.TypeIDColumnName : null; }
		}

		public long BaseTypeID
		{
			get { return SqlExpression != null ? SqlExpression.BaseTypeID : 0; }
		}

		/// <summary>
		/// Пары "идентификатор - наименование" прочитанных строк
		/// </summary>
		public List<NamedValue> ObjectPairList
		{
			// Built anew on each read from the wrappers' Value and Name.
			get { return AsEnumerable().Select(row => new NamedValue(row.Value, row.Name)).ToList(); }
		}

		/// <summary>
		/// Сколько строк читать за один раз (0 - все)
		/// </summary>
		public int MaxRecordsFetchAtTime
		{
			get { return m_nMaxRecordsFetchAtTime; }
			set { m_nMaxRecordsFetchAtTime = value; }
		}

		/// <summary>
		/// Наибольшее число строк (NaN - без ограничения)
		/// </summary>
		public double MaxRows
		{
			get { return m_nMaxRows; }
			set { m_nMaxRows = value; }
		}

		public RAsyncCollectionState State
		{
			get { return m_State; }
		}

		public Exception FillException
		{
			get { return m_FillException; }
		}

		/// <summary>
		/// Таблица, в которую читаются строки
		/// </summary>
		public DataTable SourceTable
		{
			get { return m_SourceTable; }
			set
			{
				if (m_SourceTable != null)
				{
					// The handlers move from the old table to the new one, and the cached column
					// descriptors are dropped because the new table's columns may differ.
					m_SourceTable.RowChanged -= SourceTable_RowChanged;
					m_SourceTable.RowDeleted -= SourceTable_RowChanged;
				}
				m_SourceTable = value;
				if (value != null)
				{
					value.RowChanged += SourceTable_RowChanged;
					value.RowDeleted += SourceTable_RowChanged;
				}
				m_Properties = null;
			}
		}

		/// <summary>
		/// Строка, добавленная в таблицу вне заполнения, становится строкой коллекции; удаленная - перестает ею быть
		/// </summary>
		private void SourceTable_RowChanged(object sender, DataRowChangeEventArgs e)
		{
			// Rows that arrive while a fill runs are ignored here; FinishFilling wraps them all at
			// once.
			if (m_FillingProcess != null)
				return;
			// Other actions, such as changes to a row's values, leave the collection as it is.
			if (e.Action == DataRowAction.Add)
				Add(new CYDALIXDataRowWrapper(e.Row, this));
			else if (e.Action == DataRowAction.Delete)
				Remove(new CYDALIXDataRowWrapper(e.Row, this));
		}

		public DataTable ResultTable
		{
			get { return m_SourceTable; }
		}

		public DataColumnCollection Columns
		{
			get { return m_SourceTable != null ? m_SourceTable.Columns : null; }
		}

		public DataTable SchemaTable
		{
			get { return m_SchemaTable; }
		}

		internal void SetSchemaTable(DataTable schemaTable)
		{
			m_SchemaTable = schemaTable;
		}

		/// <summary>
		/// Передает значения параметрам запроса по имени
		/// </summary>
		public void AddParamValues(IEnumerable<INamedValue> parameters)
		{
			if (parameters == null)
				return;
			foreach (INamedValue value in parameters)
			{
				// Null entries and empty names are skipped, and a name given twice keeps its last
				// value.
				if (value != null && !string.IsNullOrEmpty(value.Name))
					m_SqlQuery.SetNamedValue(value.Name, value.Value);
			}
		}

		/// <summary>
		/// Новые значения параметров запроса
		/// </summary>
		public void SetParameters(IEnumerable<INamedValue> parameters)
		{
			AddParamValues(parameters);
		}

		/// <summary>
		/// Параметры запроса
		/// </summary>
		public IList<ICheckedNamedValue> GetParametersAsNamedValues()
		{
			// Returns a new list on each call; the parameter objects themselves are shared.
			return new List<ICheckedNamedValue>(Parameters);
		}

		/// <summary>
		/// Текст запроса
		/// </summary>
		public string GetQueryText(bool forExec)
		{
			return m_SqlQuery.GetQueryText(forExec);
		}

		/// <summary>
		/// Параметры запроса как именованные значения
		/// </summary>
		public List<INamedValue> SqlParametersToNamedValues()
		{
			return Parameters.Select(p => (INamedValue)new NamedValue(p.Value, p.Name)).ToList();
		}

		/// <summary>
		/// Обязательные параметры без значения
		/// </summary>
		public List<CydaLixParameter> NotCompleteParametersList
		{
			get { return Parameters.GetNotValidParameters(); }
		}

		/// <summary>
		/// Сообщение об ошибке запроса, не выполняя его
		/// </summary>
		public void setExp(string message)
		{
			// The message stays in FillException until the next fill clears it.
			m_FillException = new Exception(message);
		}

		/// <summary>
		/// Выполнить запрос и прочитать все строки
		/// </summary>
		public void Fill()
		{
			Fill(true, true);
		}

		/// <summary>
		/// exec = false - только описание столбцов; clear = false - прочитанные строки добавляются к имеющимся
		/// </summary>
		public void Fill(bool exec, bool clear)
		{
			// Runs on the calling thread. An error captured by Run is thrown only after the
			// table's rows are wrapped and CollectionFilled is raised.
			RCollectionFillingProcess process = StartFilling();
			Run(process, exec);
			FinishFilling(process, clear);
			if (m_FillException != null)
				throw m_FillException;
		}

		/// <summary>
		/// Выполнить запрос в фоновом потоке; по окончании - CollectionFilled
		/// </summary>
		public void AsyncFill()
		{
			RCollectionFillingProcess process = StartFilling();
			ThreadPool.QueueUserWorkItem(delegate
			{
				// The query runs on a pool thread, while FinishFilling changes the collection on
				// the dispatcher thread when there is one, so bound views see the changes there.
				// Errors are read from FillException rather than thrown.
				Run(process, true);
				var dispatcher = System.Windows.Application.Current != null ? System.Windows.Application.Current.Dispatcher : null;
				if (dispatcher != null && !dispatcher.CheckAccess())
					dispatcher.Invoke(new Action(() => FinishFilling(process, true)));
				else
					FinishFilling(process, true);
			});
		}

		/// <summary>
		/// Перечитать данные
		/// </summary>
		public void Refresh()
		{
			Fill();
		}

		/// <summary>
		/// Перечитать строки указанных объектов (строки удаленных объектов убираются)
		/// </summary>
		public void Refresh(IEnumerable<IBDObjectReference> objects)
		{
			MergeObjects(objects, false);
		}

		/// <summary>
		/// Добавить строки указанных объектов
		/// </summary>
		public void AddObjects(IEnumerable<IBDObjectReference> objects)
		{
			MergeObjects(objects, true);
		}

		private void MergeObjects(IEnumerable<IBDObjectReference> objects, bool add)
		{
			if (objects == null || string.IsNullOrWhiteSpace(ObjectIDColumnName))
				return;
			HashSet<decimal> ids = new HashSet<decimal>(objects.Where(o => o != null).Select(o => o.ID));
			if (ids.Count == 0)
				return;
			// A copy with the same parameters reads the current rows. Its Fill throws on a query
			// error, so nothing here is changed in that case.
			CYDALIXCollection current = Clone();
			current.Fill();
			Dictionary<decimal, CYDALIXDataRowWrapper> rows = new Dictionary<decimal, CYDALIXDataRowWrapper>();
			foreach (CYDALIXDataRowWrapper row in current)
			{
				decimal id;
				// Fresh rows are indexed by the requested IDs; if one ID appears twice, the last
				// row wins.
				if (TryGetID(row, out id) && ids.Contains(id))
					rows[id] = row;
			}
			// Example: IDs {5, 7}, rows held for 5 and 9, fresh rows for 5 and 7. Row 5 takes the
			// fresh values, row 9 is not among the IDs and stays, and 7 is left in the map for
			// adding.
			foreach (CYDALIXDataRowWrapper row in AsEnumerable().ToList())
			{
				decimal id;
				if (!TryGetID(row, out id) || !ids.Contains(id))
					continue;
				CYDALIXDataRowWrapper fresh;
				// A matched row takes the fresh values and its ID leaves the map. On refresh, a
				// row whose object is gone leaves the collection while its DataRow stays in
				// SourceTable.
				if (rows.TryGetValue(id, out fresh))
				{
					row.UpdateDataRow(fresh.Row.ItemArray);
					rows.Remove(id);
				}
				else if (!add)
					Remove(row);
			}
			if (add && m_SourceTable != null)
			{
				// Adding to the table raises RowChanged, which wraps the new row unless a fill of
				// this collection is running.
				foreach (CYDALIXDataRowWrapper fresh in rows.Values)
					m_SourceTable.Rows.Add(fresh.Row.ItemArray);
			}
		}

		private bool TryGetID(CYDALIXDataRowWrapper row, out decimal id)
		{
			id = 0;
			object value = row.Row[ObjectIDColumnName];
			if (value == null || value == DBNull.Value)
				return false;
			// A non-numeric ID makes Convert.ToDecimal throw.
			id = Convert.ToDecimal(value);
			return true;
		}

		public void Stop()
		{
			RCollectionFillingProcess process = m_FillingProcess;
			if (process != null)
				process.Stop();
		}

		public void AsyncStop()
		{
			RCollectionFillingProcess process = m_FillingProcess;
			// Stops on a pool thread so the caller does not wait. The process is captured, so a
			// fill started afterwards is not the one stopped.
			if (process != null)
				ThreadPool.QueueUserWorkItem(delegate { process.Stop(); });
		}

		private void Run(RCollectionFillingProcess process, bool exec)
		{
			try
			{
				process.Execute(exec);
				if (exec)
					process.MoveToEnd();
			}
			catch (Exception ex)
			{
				// Errors are kept rather than thrown, so FinishFilling always runs; Fill throws
				// them afterwards.
				m_FillException = ex;
			}
		}

		private RCollectionFillingProcess StartFilling()
		{
			// An earlier fill is stopped before its process is replaced in the field.
			Stop();
			m_FillException = null;
			RCollectionFillingProcess process = new RCollectionFillingProcess(this);
			m_FillingProcess = process;
			m_State = RAsyncCollectionState.Filling;
			EventHandler handler = CollectionFillStarted;
			if (handler != null)
				handler(this, EventArgs.Empty);
			return process;
		}

		private void FinishFilling(RCollectionFillingProcess process, bool clear)
		{
			// An error outweighs the process's own final state.
			m_State = m_FillException != null ? RAsyncCollectionState.FilledWithException : process.State;
			// Cleared only if no newer fill has taken the field in the meantime.
			if (m_FillingProcess == process)
				m_FillingProcess = null;
			process.Dispose();

			// The table's rows are wrapped whether or not the fill failed.
			if (clear)
				ClearItems();
			if (m_SourceTable != null)
			{
				foreach (DataRow row in m_SourceTable.Rows)
					Add(new CYDALIXDataRowWrapper(row, this));
			}
			EventHandler handler = CollectionFilled;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		/// <summary>
		/// Добавить копию строки другой таблицы с теми же столбцами
		/// </summary>
		public void ImportRow(DataRow row)
		{
			if (row == null || m_SourceTable == null)
				return;
			m_SourceTable.ImportRow(row);
		}

		/// <summary>
		/// Строки коллекции (коллекция перечисляет их и как именованные значения)
		/// </summary>
		public IEnumerable<CYDALIXDataRowWrapper> AsEnumerable()
		{
			return this;
		}

		/// <summary>
		/// Строки с указанным идентификатором объекта
		/// </summary>
		public INamedValue[] FindByID(object val)
		{
			// Compares with Equals, so the types must match: a row Value of 5m does not match 5L
			// here, unlike in the overload below.
			return AsEnumerable().Where(row => Equals(row.Value, val)).Cast<INamedValue>().ToArray();
		}

		/// <summary>
		/// Строки таблицы с указанными идентификатором и типом объекта
		/// </summary>
		public DataRow[] FindByID(object objectID, object typeID)
		{
			if (m_SourceTable == null || string.IsNullOrWhiteSpace(ObjectIDColumnName))
				return new DataRow[0];
			// The type filter applies only when the type column name is set and the table has that
			// column; otherwise rows match by ID alone.
			bool byType = !string.IsNullOrWhiteSpace(TypeIDColumnName) && m_SourceTable.Columns.Contains(TypeIDColumnName);
			// Deleted rows are skipped, since reading their values throws.
			return m_SourceTable.Rows.Cast<DataRow>()
				.Where(row => row.RowState != DataRowState.Deleted && SameValue(row[ObjectIDColumnName], objectID)
					&& (!byType || SameValue(row[TypeIDColumnName], typeID)))
				.ToArray();
		}

		private static bool SameValue(object value, object other)
		{
			if (value == null || value == DBNull.Value || other == null)
				return false;
			try
			{
				// Numbers of different types compare by value, so 5L matches 5m. Values that
				// cannot be converted fall back to Equals, as two equal strings do.
				return Convert.ToDecimal(value) == Convert.ToDecimal(other);
			}
			catch (Exception)
			{
				return Equals(value, other);
			}
		}

		/// <summary>
		/// Добавить строки; значения, не являющиеся строками коллекции, добавляются как идентификатор и наименование
		/// </summary>
		public void AddRange(IEnumerable<INamedValue> collection)
		{
			foreach (INamedValue value in collection)
				((ICollection<INamedValue>)this).Add(value);
		}

		void ICollection<INamedValue>.Add(INamedValue item)
		{
			CYDALIXDataRowWrapper wrapper = item as CYDALIXDataRowWrapper;
			// An item that is not a row wrapper becomes a new table row holding its ID, and its
			// name when there is a name column; null becomes DBNull. Adding the row raises
			// RowChanged, which wraps it outside a fill. Wrappers are added directly without
			// touching the table.
			if (wrapper == null && item != null && m_SourceTable != null && !string.IsNullOrWhiteSpace(ObjectIDColumnName))
			{
				DataRow row = m_SourceTable.NewRow();
				row[ObjectIDColumnName] = item.Value ?? DBNull.Value;
				if (!string.IsNullOrWhiteSpace(ObjectNameColumnName))
					row[ObjectNameColumnName] = (object)item.Name ?? DBNull.Value;
				m_SourceTable.Rows.Add(row);
			}
			if (wrapper != null)
				Add(wrapper);
		}

		bool ICollection<INamedValue>.Contains(INamedValue item)
		{
			CYDALIXDataRowWrapper wrapper = item as CYDALIXDataRowWrapper;
			return wrapper != null && Contains(wrapper);
		}

		void ICollection<INamedValue>.CopyTo(INamedValue[] array, int arrayIndex)
		{
			foreach (CYDALIXDataRowWrapper row in this)
				array[arrayIndex++] = row;
		}

		bool ICollection<INamedValue>.Remove(INamedValue item)
		{
			CYDALIXDataRowWrapper wrapper = item as CYDALIXDataRowWrapper;
			return wrapper != null && Remove(wrapper);
		}

		bool ICollection<INamedValue>.IsReadOnly
		{
			get { return false; }
		}

		IEnumerator<INamedValue> IEnumerable<INamedValue>.GetEnumerator()
		{
			foreach (CYDALIXDataRowWrapper row in this)
				yield return row;
		}

		internal void RaiseRowsUpdated(CYDALIXDataRowWrapper row)
		{
			EventHandler handler = RowsUpdated;
			// The sender is the row that changed, not the collection.
			if (handler != null)
				handler(row, EventArgs.Empty);
		}

		/// <summary>
		/// Свойства строки - столбцы таблицы
		/// </summary>
		internal PropertyDescriptorCollection GetPropertiesInternal()
		{
			// Built once per table and reset whenever SourceTable is set.
			if (m_Properties == null)
			{
				List<PropertyDescriptor> properties = new List<PropertyDescriptor>();
				if (m_SourceTable != null)
				{
					// Columns are taken from the default view, and each is wrapped so it reads
					// from a wrapper's row instead of a DataRowView.
					PropertyDescriptorCollection viewProperties = ((ITypedList)m_SourceTable.DefaultView).GetItemProperties(null);
					foreach (PropertyDescriptor property in viewProperties)
						properties.Add(new RowColumnPropertyDescriptor(property));
				}
				m_Properties = new PropertyDescriptorCollection(properties.ToArray());
			}
			return m_Properties;
		}

		/// <summary>
		/// Копия с тем же запросом и значениями параметров, без строк
		/// </summary>
		public CYDALIXCollection Clone()
		{
			CYDALIXCollection result = m_Report != null ? new CYDALIXCollection(m_Report) : new CYDALIXCollection(m_Expression);
			result.Name = Name;
			result.MaxRows = MaxRows;
			result.MaxRecordsFetchAtTime = MaxRecordsFetchAtTime;
			// Only the declared parameters' values are copied over, by name.
			result.AddParamValues(SqlParametersToNamedValues());
			return result;
		}

		/// <summary>
		/// Копия с тем же запросом; withRows = false gives the same columns without rows
		/// </summary>
		public CYDALIXCollection Clone(bool withRows)
		{
			CYDALIXCollection result = Clone();
			// Copy brings structure and data, Clone structure only. Either way the new collection
			// holds no wrappers until it is filled, since setting SourceTable wraps nothing.
			if (m_SourceTable != null)
				result.SourceTable = withRows ? m_SourceTable.Copy() : m_SourceTable.Clone();
			return result;
		}

		public void Dispose()
		{
			// Setting SourceTable to null unhooks the table's events.
			Stop();
			ClearItems();
			SourceTable = null;
		}

		/// <summary>
		/// Столбец строки: значение читается из DataRow обертки
		/// </summary>
		private class RowColumnPropertyDescriptor : PropertyDescriptor
		{
			private readonly PropertyDescriptor m_Column;

			/// <summary>
			/// Takes the column's name and passes no attributes.
			/// </summary>
			public RowColumnPropertyDescriptor(PropertyDescriptor column)
				: base(column.Name, null)
			{
				m_Column = column;
			}

			public override Type ComponentType { get { return typeof(CYDALIXDataRowWrapper); } }
			public override bool IsReadOnly { get { return m_Column.IsReadOnly; } }
			public override Type PropertyType { get { return m_Column.PropertyType; } }
			public override bool CanResetValue(object component) { return false; }
			public override void ResetValue(object component) { }
			public override bool ShouldSerializeValue(object component) { return false; }

			public override object GetValue(object component)
			{
				CYDALIXDataRowWrapper wrapper = component as CYDALIXDataRowWrapper;
				// Any component other than a row wrapper reads as null.
				return wrapper != null ? wrapper.Row[Name] : null;
			}

			public override void SetValue(object component, object value)
			{
				CYDALIXDataRowWrapper wrapper = component as CYDALIXDataRowWrapper;
				// Null is stored as DBNull.Value.
				if (wrapper != null)
					wrapper.Row[Name] = value ?? DBNull.Value;
			}
		}
	}
}
