/*
 * Carries a report column's state to the REPORT_MANAGER.Save_Report_Column service: the
 * constructor copies the column once, and each property is bound to a named service parameter.
 * RReportColumn uses it both to save and to delete, and after saving a new column it reads ID back
 * through the input-output ReportColumnID parameter.
 */
using System.Data;
using QUARATOR.Common;


namespace QUARATOR.Business.TypeManager.Report
{
    [RServiceName("REPORT_MANAGER.Save_Report_Column", AutoAddErrorParam = true)]
    class SaveReportColumnAdapter : RExecServiceAdapter
    {
        [RServiceProperty("ColumnName")]
        internal string Name { get; private set; }

        [RServiceProperty("New")]
        public bool New { get; private set; }

        [RServiceProperty("Deleted")]
        public bool Deleted { get; private set; }

        [RServiceProperty("ReportID")]
        public decimal ReportID { get; set; }

        /// <summary>
        /// Input-output, so the column's current ID is sent and the value left by the service can
        /// be read back.
        /// </summary>
        [RServiceProperty("ReportColumnID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
        public decimal ID { get; private set; }

        [RServiceProperty("Caption")]
        public string Caption { get; private set; }

        [RServiceProperty("ColumnType", OutDbType = DbParameterType.Int32)]
        public CydaLixType ColumnType { get; private set; }

        /// <summary>
        /// Nullable, so a column whose domain id is 0 leaves this null rather than 0.
        /// </summary>
        private decimal? _columnDomain;
        [RServiceProperty("ColumnDomain")]
        public decimal? ColumnDomain
        {
            get { return _columnDomain; }
            set { _columnDomain = value; }
        }

        [RServiceProperty("Width")]
        public long Width { get; private set; }

        [RServiceProperty("Alignment", OutDbType = DbParameterType.Int32)]
        public RReportColumnAlignment Alignment { get; private set; }

        [RServiceProperty("Flags", OutDbType = DbParameterType.Int64)]
        public RReportColumnFlags Flags { get; private set; }

        [RServiceProperty("Format")]
        public string Format { get; private set; }

        [RServiceProperty("ReferenceToThePossibleValues")]
        public decimal ReferenceToThePossibleValues { get; private set; }

        private int orderNumber;
        [RServiceProperty("OrderNumber")]
        public int OrderNumber
        {
            get { return orderNumber; }
            set { orderNumber = value; }
        }

        [RServiceProperty("PairColumnName")]
        public string PairColumnName { get; private set; }

        /// <summary>
        /// Snapshot taken at construction, so later edits to the column are not carried. Reading
        /// PairColumn may first resolve the stored pair link against the report's columns. Only a
        /// found pair's current name is sent.
        /// </summary>
        public SaveReportColumnAdapter(RReportColumn reportColumn)
        {
            Name = reportColumn.Name;
            New = reportColumn.New;
            Deleted = reportColumn.Deleted;
            // The column must belong to a report, whose ID fills the ReportID parameter.
            ReportID = reportColumn.Report.ID;
            ID = reportColumn.ID;
            Caption = reportColumn.Caption;
            ColumnType = reportColumn.ColumnType;
            if (reportColumn.ColumnDomainId != 0)
            {
                ColumnDomain = reportColumn.ColumnDomainId;
            }
            Flags = reportColumn.Flags;
            Alignment = reportColumn.Alignment;
            Format = reportColumn.Format;
            Width = reportColumn.Width;
            ReferenceToThePossibleValues = reportColumn.ReferenceToThePossibleValues;
            OrderNumber = reportColumn.OrderNumber;
            if (reportColumn.PairColumn != null)
            {
                PairColumnName = reportColumn.PairColumn.Name;
            }
        }
    }
}
