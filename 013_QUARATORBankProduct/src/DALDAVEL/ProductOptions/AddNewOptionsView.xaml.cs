/*
 * Shows the options that the view model's options set makes available in a grid, and hands the
 * grid's selection back to the view model. All setup happens in the DataContext handler. It wires
 * double-click, adds three text columns, binds the rows, passes over the selected-items list and
 * adds a three-level sort. A double-click on the grid then runs the view model's OK handling.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QUARATOR.View.Core;
using System.Windows.Data;
using System.ComponentModel;

namespace QUARATOR.BankProduct.DALDAVEL.ProductOptions
{
    /// <summary>
    /// Interaction logic for AddNewOptionsView.xaml
    /// </summary>
    public partial class AddNewOptionsView : RContentControl
    {
        private AddNewOptionsViewModel _model;

        public AddNewOptionsView()
        {
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(RProductOptionsView_DataContextChanged);
            this.InitializeComponent();
        }

        private void RProductOptionsView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Both handlers are removed before the null check. Only the first DataContext change
            // does any setup, whether or not it sets a value, and double-click is never subscribed
            // twice. A later DataContext change leaves the grid as it was.
            AvaiableOptionsDataGrid.MouseDoubleClick -= AvaiableOptionsDataGrid_MouseDoubleClick;
            this.DataContextChanged -= RProductOptionsView_DataContextChanged;

            if (this.DataContext != null)
            {

                this._model = this.DataContext as AddNewOptionsViewModel;

                AvaiableOptionsDataGrid.MouseDoubleClick += AvaiableOptionsDataGrid_MouseDoubleClick;

                AvaiableOptionsDataGrid.Columns.Add(new DataGridTextColumn()
                {
                    Header = "Наименование опции",
                    Binding = new Binding("Name"),
                });

                AvaiableOptionsDataGrid.Columns.Add(new DataGridTextColumn()
                {
                    Header = "Валюта",
                    Binding = new Binding("Currency.ShortName"),
                });

                AvaiableOptionsDataGrid.Columns.Add(new DataGridTextColumn()
                {
                    Header = "Значение опции",
                    Binding = new Binding("OptionValue"),
                });

                AvaiableOptionsDataGrid.ItemsSource = _model.OptionsSet.AvaiableOptions;
                // The grid's selection is the list that OK hands to the activity.
                _model.SelectedOptions = AvaiableOptionsDataGrid.SelectedItems;
                // Rows are ordered by Name, ties by Currency.ID, then by OptionValue, all
                // ascending. For example, two rows with the same name appear in order of their
                // currency ID.
                AvaiableOptionsDataGrid.Items.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                AvaiableOptionsDataGrid.Items.SortDescriptions.Add(new SortDescription("Currency.ID", ListSortDirection.Ascending));
                AvaiableOptionsDataGrid.Items.SortDescriptions.Add(new SortDescription("OptionValue", ListSortDirection.Ascending));
            }
        }

        private void AvaiableOptionsDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // _model stays null if the DataContext was not an AddNewOptionsViewModel, and then a
            // double-click does nothing.
            if (_model != null)
            {
                _model.OnOk();                
            }
        }
    }
}
