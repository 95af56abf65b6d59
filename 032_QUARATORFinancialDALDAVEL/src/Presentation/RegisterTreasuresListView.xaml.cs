using System.Windows;
using System.Windows.Controls;

namespace QUARATOR.Financial.DALDAVEL.Presentation
{
    /// <summary>
    /// Выбор реестров ценностей: a dialog over the view model that opens it (its DataContext), which
    /// lists CurrentRegisterTreasureList, receives the chosen rows in SelectedItemsRegisterTreasureList
    /// and closes the dialog in OkRTLFormCommand.
    /// </summary>
    public partial class RegisterTreasuresListView : Window
    {
        public RegisterTreasuresListView()
        {
            InitializeComponent();
        }

        private void OnRegisterTreasuresSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DataContext == null)
            {
                return;
            }
            var property = DataContext.GetType().GetProperty("SelectedItemsRegisterTreasureList");
            if (property != null)
            {
                property.SetValue(DataContext, gridRegisterTreasures.SelectedItems, null);
            }
        }
    }
}
