/*
 * Pairs a way of outputting a report with the file formats open to it; the one-argument
 * constructor gives an empty format collection, for directions that take no file format.
 */
namespace QUARATOR.Reports
{
    /// <summary>
    /// Способ вывода отчета инструментом экспорта и, для вывода в файл, его форматы.
    /// </summary>
    public class ExportDirection
    {
        public enum DirectionType
        {
            Screen,
            ExcelScreen,
            File,
            Printer,
            MatrixPrinter,
            MatrixPrinterSlip,
            ToAsc2File
        }

        private readonly DirectionType m_TypeName;
        private readonly ExportFormatTypeCollection m_ExportFormatTypeCollection;

        public ExportDirection(DirectionType typeName)
            : this(typeName, new ExportFormatTypeCollection())
        {
        }

        public ExportDirection(DirectionType typeName, ExportFormatTypeCollection exportFormatTypes)
        {
            m_TypeName = typeName;
            // A null collection is replaced by an empty one, so ExportFormatTypeCollection is
            // never null and callers can enumerate it without a check.
            m_ExportFormatTypeCollection = exportFormatTypes ?? new ExportFormatTypeCollection();
        }

        public DirectionType TypeName
        {
            get { return m_TypeName; }
        }

        /// <summary>
        /// Имя способа вывода, под которым он сохраняется в настройках перехода.
        /// </summary>
        public string Name
        {
            // The name is the enum member's name, so DirectionType.MatrixPrinterSlip gives
            // "MatrixPrinterSlip"; renaming a member changes the name under which it is stored.
            get { return m_TypeName.ToString(); }
        }

        public ExportFormatTypeCollection ExportFormatTypeCollection
        {
            get { return m_ExportFormatTypeCollection; }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
