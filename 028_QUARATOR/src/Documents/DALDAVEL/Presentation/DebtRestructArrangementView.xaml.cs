using QUARATOR.View.Core;

namespace QUARATOR.Documents.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the debt restructuring arrangement: its number, dates and credit agreement
    /// </summary>
    public partial class DebtRestructArrangementView : RContentControl
    {
        public DebtRestructArrangementView()
        {
            InitializeComponent();
        }
    }
}
