/*
 * Code-behind for the card-file grid: a mouse-up on dataGrid1 clears the selected card document's
 * current pay document, unless dataGrid2's handler flagged the click first; a row losing keyboard
 * focus hands focus back to dataGrid1.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QUARATOR.CardFile.DALDAVEL.Applications.ViewModels;
using QUARATOR.Interfaces.CardFile;
using QUARATOR.View.Core;
using QUARATOR.Core;
using QUARATOR.Business.CardFile;
using QUARATOR.Business.Payment;

namespace QUARATOR.CardFile.Presentation
{
    /// <summary>
    /// Логика взаимодействия для CardFileView.xaml
    /// </summary>
    public partial class CardFileView : RContentControl
    {
        /// <summary>
        /// Set by dataGrid2's mouse-up and cleared by the next dataGrid1 mouse-up, so one flagged
        /// click suppresses exactly one reset.
        /// </summary>
        private bool bInnerGridSelected;

        public CardFileView()
        {
            InitializeComponent();
        }

        private void DataGridRow_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            dataGrid1.Focus();
        }

        private void dataGrid1_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var grid = sender as DataGrid;

            if (bInnerGridSelected == true)
            {
                bInnerGridSelected = false;
                return;
            }

            // A null selection is skipped; any non-null selected item must be an
            // RCardFileDocument, or the cast throws.
            if (grid.SelectedItem != null)
            {
                ((RCardFileDocument)grid.SelectedItem).CurrentPayDocument = null;
            }
        }

        private void dataGrid2_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            bInnerGridSelected = true;
        }
    }    
}
