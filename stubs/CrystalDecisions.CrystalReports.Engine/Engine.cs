// Stand-in for CrystalDecisions.CrystalReports.Engine, the Crystal Reports renderer's report document.
// The renderer can't be had here: a template file is not read (its tables, fields, subreports and
// parameters stay empty), and filling, printing and export produce nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Printing;
using CrystalDecisions.Shared;

namespace CrystalDecisions.CrystalReports.Engine
{
    public class ReportDocument : IDisposable
    {
        private readonly Database _database = new Database();
        private readonly Subreports _subreports = new Subreports();
        private readonly ParameterFields _parameterFields = new ParameterFields();
        private readonly ExportOptions _exportOptions = new ExportOptions();

        public bool IsLoaded { get; private set; }

        /// <summary>The name of the loaded template (its file name without the extension).</summary>
        public string Name { get; private set; }

        public Database Database { get { return _database; } }
        public Subreports Subreports { get { return _subreports; } }
        public ParameterFields ParameterFields { get { return _parameterFields; } }
        public ExportOptions ExportOptions { get { return _exportOptions; } }

        public virtual void Load(string filename)
        {
            if (!System.IO.File.Exists(filename))
                throw new System.IO.FileNotFoundException("The report file " + filename + " was not found.", filename);
            IsLoaded = true;
            Name = System.IO.Path.GetFileNameWithoutExtension(filename);
        }

        /// <summary>
        /// Data given here is dropped; the Crystal Reports engine binds it to the report's tables.
        /// </summary>
        public virtual void SetDataSource(DataTable dataTable)
        {
        }

        public virtual void SetDataSource(DataSet dataSet)
        {
        }

        public virtual void SetDataSource(object dataSource)
        {
        }

        public virtual void Export()
        {
        }

        /// <summary>
        /// No file is written here, unlike the Crystal Reports engine, which exports the report to
        /// fileName in that format.
        /// </summary>
        public virtual void ExportToDisk(ExportFormatType formatType, string fileName)
        {
        }

        /// <summary>
        /// Nothing is printed here, whereas the engine sends the report to the printer.
        /// </summary>
        public virtual void PrintToPrinter(int nCopies, bool collated, int startPageN, int endPageN)
        {
        }

        public virtual void PrintToPrinter(PrinterSettings printerSettings, PageSettings pageSettings, bool reformatReportPageSettings)
        {
        }

        public void Dispose()
        {
            IsLoaded = false;
        }
    }

    /// <summary>A read-only list of the report's parts.</summary>
    public class EngineObjects<T> : IEnumerable
    {
        internal readonly List<T> Items = new List<T>();

        public int Count { get { return Items.Count; } }
        public T this[int index] { get { return Items[index]; } }

        public IEnumerator GetEnumerator()
        {
            return Items.GetEnumerator();
        }
    }

    public class Subreports : EngineObjects<ReportDocument>
    {
    }

    public class Database
    {
        private readonly Tables _tables = new Tables();

        public Tables Tables { get { return _tables; } }
    }

    public class Tables : EngineObjects<Table>
    {
    }

    public class Table
    {
        private readonly DatabaseFieldDefinitions _fields = new DatabaseFieldDefinitions();

        public string Name { get; internal set; }
        public string Location { get; internal set; }
        public DatabaseFieldDefinitions Fields { get { return _fields; } }

        public void SetDataSource(object dataSource)
        {
        }
    }

    public class DatabaseFieldDefinitions : EngineObjects<DatabaseFieldDefinition>
    {
    }

    public class DatabaseFieldDefinition
    {
        public string Name { get; internal set; }
        public FieldValueType ValueType { get; internal set; }
    }
}
