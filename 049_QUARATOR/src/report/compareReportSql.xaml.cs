/*
 * Window whose data context is a CompareReportSqlModel built from the two identifiers given to the
 * constructor; Clear forwards to that model.
 */
using System.Windows;

namespace QUARATOR.report
{
    public partial class CompareReportSql : Window
    {
        private CompareReportSqlModel _CompareReportSqlModel;
        public CompareReportSql(object ident1, object ident2)
        {
            InitializeComponent();
            _CompareReportSqlModel = new CompareReportSqlModel(ident1, ident2);
            DataContext = _CompareReportSqlModel;
        }

        internal void Clear()
        {
            _CompareReportSqlModel.Clear();
        }
    }
}
