using System.Windows.Controls;
using QUARATOR.Controls.Xaml;
using QUARATOR.View.Core;

namespace QUARATOR.Documents.DALDAVEL.Presentation
{
    /// <summary>
    /// Логика взаимодействия для ProbateCaseView.xaml
    /// </summary>
    public partial class ProbateCaseView : RContentControl
    {
        /// <summary>
        /// InitializeComponent creates the named fields such as txtDOCD and LegacyAgreementList, so
        /// it must run first.
        /// </summary>
        public ProbateCaseView()
        {
            InitializeComponent();
        }
    }
}
