// Stand-in for CrystalDecisions.ReportAppServer.DataDefModel and .DataSetConversion, the Crystal
// Reports renderer's own description of a data set: DataSetConverter describes each table of a
// DataSet by its name and its columns' names and lengths.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using CrystalDecisions.ReportAppServer.DataDefModel;

namespace CrystalDecisions.ReportAppServer.DataDefModel
{
    public enum CrFieldValueTypeEnum
    {
        crFieldValueTypeDateField = 4
    }

    public enum CrFieldDisplayNameTypeEnum
    {
        crFieldDisplayNameName
    }

    public enum CeLocale
    {
        ceLocaleUserDefault
    }

    public interface ISCRField
    {
        string Name { get; }
        CrFieldValueTypeEnum Type { get; set; }
    }

    public class DBField : ISCRField
    {
        public string Name { get; set; }
        public CrFieldValueTypeEnum Type { get; set; }
        public int Length { get; set; }
    }

    public class Fields : IEnumerable
    {
        internal readonly List<DBField> Items = new List<DBField>();

        public int Count { get { return Items.Count; } }

        /// <summary>The field of that name, or null.</summary>
        public ISCRField FindField(string name, CrFieldDisplayNameTypeEnum displayNameType, CeLocale locale)
        {
            return Items.Find(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public IEnumerator GetEnumerator()
        {
            return Items.GetEnumerator();
        }
    }

    public interface ISCRTable
    {
        string Alias { get; }
        Fields DataFields { get; }
    }

    public class Table : ISCRTable
    {
        private readonly Fields _dataFields = new Fields();

        public string Alias { get; set; }
        public Fields DataFields { get { return _dataFields; } }
    }

    public class Tables : IEnumerable
    {
        internal readonly List<Table> Items = new List<Table>();

        public int Count { get { return Items.Count; } }

        /// <summary>The table of that alias, or null.</summary>
        public ISCRTable FindTableByAlias(string alias)
        {
            return Items.Find(t => string.Equals(t.Alias, alias, StringComparison.OrdinalIgnoreCase));
        }

        public IEnumerator GetEnumerator()
        {
            return Items.GetEnumerator();
        }
    }

    public interface ISCRDataSet
    {
        Tables Tables { get; }
    }

    internal class SCRDataSet : ISCRDataSet
    {
        private readonly Tables _tables = new Tables();

        public Tables Tables { get { return _tables; } }
    }
}

namespace CrystalDecisions.ReportAppServer.DataSetConversion
{
    public static class DataSetConverter
    {
        public static ISCRDataSet Convert(DataSet dataSet)
        {
            SCRDataSet result = new SCRDataSet();
            foreach (DataTable dataTable in dataSet.Tables)
            {
                Table table = new Table { Alias = dataTable.TableName };
                // Each field's Type is left at the enum's default value, whereas the Crystal
                // Reports converter gives each field a type from its column's data type.
                foreach (DataColumn column in dataTable.Columns)
                    table.DataFields.Items.Add(new DBField
                    {
                        Name = column.ColumnName,
                        Length = column.MaxLength > 0 ? column.MaxLength : 0
                    });
                result.Tables.Items.Add(table);
            }
            return result;
        }
    }
}
