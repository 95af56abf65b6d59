/*
 * Code-behind whose only logic is loading the view's XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Core;
using QUARATOR.Controls;

namespace QUARATOR.CardFile.DALDAVEL.Presentation
{
    /// <summary>
    /// Логика взаимодействия для AcceptDocumentInAdvanceGivenOutView.xaml
    /// </summary>
    public partial class AcceptDocumentInAdvanceGivenOutView
    {
        public AcceptDocumentInAdvanceGivenOutView()
        {
            // Builds the element tree from the markup; named elements stay null before this call.
            InitializeComponent();
        }
    }
}
