/*
 * Loads a value set's T93 row by ID, saves or deletes it through the
 * REPORT_MANAGER.Save_SetOfValues service, and builds its values by running its own stored query.
 * The value list is cached: setting Query or loading a row drops it, so the next read of
 * PossibleValues reruns the query on a provider taken from the pool. SaveSetOfValuesAdapter copies
 * ID, flags, name and query when it is built, so VirtSave and VirtDelete build it at the moment
 * they run.
 */
using System;
using System.Data;
using System.Xml;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.TypeManager.Report
{
    /// <summary>
    /// Набор допустимых значений колонки отчета или аналитического признака (таблица T93):
    /// имя и запрос, первая колонка результата которого - значение, вторая (если есть) - его имя.
    /// </summary>
    public class SetOfValues : RBaseViewObject, QUARATOR.Interfaces.IAnaliticalFeature
    {
        public SetOfValues()
        {
        }

        /// <summary>
        /// A newly created set is always opened for editing.
        /// </summary>
        public SetOfValues(bool isNew)
            : base(isNew)
        {
            ForEdit = isNew;
        }

        public SetOfValues(decimal id)
            : base(id)
        {
        }

        /// <param name="forEdit">набор открывается для редактирования</param>
        public SetOfValues(decimal id, bool forEdit)
            : base(id)
        {
            ForEdit = forEdit;
        }

        /// <summary>
        /// Набор из выгрузки отчета
        /// </summary>
        public SetOfValues(XmlNode node)
        {
            LoadFromXML(node);
        }

        private string _query = string.Empty;
        /// <summary>
        /// Запрос значений набора
        /// </summary>
        [RSavedProperty("", "Query")]
        public string Query
        {
            get
            {
                CheckLoad();
                return _query;
            }
            set
            {
                // Null is stored as an empty string, and dropping the cached values makes the next
                // read of PossibleValues run the new query.
                _query = value ?? string.Empty;
                _possibleValues = null;
                NotifyPropertyChanged("Query");
            }
        }

        private INamedValueCollection _possibleValues;
        /// <summary>
        /// Значения набора: результат запроса, прочитанный один раз.
        /// </summary>
        public INamedValueCollection PossibleValues
        {
            get
            {
                // A blank or whitespace-only query gives an empty list without touching the
                // database, and that empty list is cached like any other.
                if (_possibleValues == null)
                {
                    NamedValueCollection values = new NamedValueCollection();
                    if (!string.IsNullOrWhiteSpace(Query))
                    {
                        using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                        {
                            RBaseCommand command = new RBaseCommand(Query);
                            using (IDataReader reader = provider.ExecuteReader(command.SQL, command.Parameters))
                            {
                                while (reader.Read())
                                {
                                    object value = reader.GetValue(0);
                                    // A second column names the value; otherwise the value's own
                                    // text does. A query select 1, 'Yes' from dual gives value 1
                                    // named Yes, while a one-column select 'A' from dual gives
                                    // value A named A. A NULL name becomes an empty string.
                                    string name = reader.FieldCount > 1 ? Convert.ToString(reader.GetValue(1)) : Convert.ToString(value);
                                    values.Add(new NamedValue(value, name));
                                }
                            }
                        }
                    }
                    // The list is assigned only after the whole read finishes, so if the query
                    // throws nothing is cached and the next read tries again.
                    _possibleValues = values;
                }
                return _possibleValues;
            }
        }

        protected override void VirtLoad(IRSaveProvider provider)
        {
            RBaseCommand command = new RBaseCommand("select T93IDLS, T93NAME, T93QURY from T93 where T93IDLS = :ID");
            command.Parameters.Add("ID", ID);
            using (IDataReader reader = provider.ExecuteReader(command.SQL, command.Parameters))
            {
                if (!reader.Read())
                    throw new Exception("В таблице T93 отсутствует набор значений с ID=" + ID);
                VirtLoad(reader);
            }
        }

        protected override void VirtLoad(IDataRecord row)
        {
            SetID(Convert.ToDecimal(row["T93IDLS"]));
            object value = row["T93NAME"];
            // A NULL name or query becomes an empty string. The query is written to the field,
            // bypassing the Query setter and its change notification.
            Name = value == DBNull.Value ? string.Empty : Convert.ToString(value);
            value = row["T93QURY"];
            _query = value == DBNull.Value ? string.Empty : Convert.ToString(value);
            // The cached values may belong to the previous query, so they are dropped. New is
            // cleared because the set now matches a stored row.
            _possibleValues = null;
            New = false;
        }

        protected override void VirtSave(IRSaveProvider provider)
        {
            SaveSetOfValuesAdapter adapter = new SaveSetOfValuesAdapter(this);
            adapter.Execute(provider);
            // For a new set, the service returns its ID through the InputOutput ListID parameter.
            if (New)
                SetID(adapter.ID);
            // Reset runs only after Execute returns, so a failed save leaves it untouched.
            ReportColumnPossibleValuesList.Reset();
        }

        protected override void VirtDelete(IRSaveProvider provider)
        {
            SaveSetOfValuesAdapter adapter = new SaveSetOfValuesAdapter(this);
            // The delete uses the same service, with Deleted forced on whatever the set's own flag
            // says.
            adapter.Deleted = true;
            adapter.Execute(provider);
            ReportColumnPossibleValuesList.Reset();
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// Сохраняет или удаляет набор значений
    /// </summary>
    [RServiceName("REPORT_MANAGER.Save_SetOfValues", AutoAddErrorParam = true)]
    internal class SaveSetOfValuesAdapter : RExecServiceAdapter
    {
        public SaveSetOfValuesAdapter(SetOfValues set)
        {
            // This is a snapshot: edits made to the set after construction are not sent.
            ID = set.ID;
            New = set.New;
            Deleted = set.Deleted;
            Name = set.Name;
            Query = set.Query;
        }

        [RServiceProperty("ListID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Decimal)]
        public decimal ID { get; set; }

        [RServiceProperty("New")]
        public bool New { get; set; }

        [RServiceProperty("Deleted")]
        public bool Deleted { get; set; }

        [RServiceProperty("Name")]
        public string Name { get; set; }

        [RServiceProperty("Query", OutDbType = DbParameterType.Clob)]
        public string Query { get; set; }
    }
}
