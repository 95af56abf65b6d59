/*
 * Dockable pane that only loads its compiled layout; OperationDocumentFullView creates it on first
 * use and gives it the edit view model as DataContext.
 */
using AvalonDock;
using System.Windows;
using QUARATOR.PresentationCore;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Financial.DALDAVEL.EditOperationDocument
{
    /// <summary>
    /// Логика взаимодействия для AnaliticalSignView.xaml
    /// </summary>
    public partial class AnaliticalSignView : DockableContent
    {
        public AnaliticalSignView()
        {
            InitializeComponent();
        }

    }
}
