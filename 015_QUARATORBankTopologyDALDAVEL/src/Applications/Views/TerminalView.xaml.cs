/*
 * Code-behind that brings the selected row of two data grids, dgCurrency and dgTermCurr, into
 * view. The constructor hooks each grid's ItemContainerGenerator so that once rows first reach
 * ContainersGenerated, _SelectedItem runs for that grid and the handler unhooks itself.
 * DgCurrency_OnSelectionChanged repeats the same step for whichever DataGrid raised it.
 * _SelectedItem locates the row through ContainerFromItem, which falls back to a recursive search
 * through nested item controls when the grid has no direct container.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace QUARATOR.BankTopology.DALDAVEL.Applications.Views
{
    public partial class TerminalView
    {
        public TerminalView()
        {
            InitializeComponent();

            // Subscribed after InitializeComponent because both grids exist only once the XAML has
            // loaded; before generation there are no rows to scroll to.
            dgCurrency.ItemContainerGenerator.StatusChanged += contGenDgCurrency_StatusChanged;
            dgTermCurr.ItemContainerGenerator.StatusChanged += contGenTermCurr_StatusChanged;
        }

        void contGenDgCurrency_StatusChanged(object sender, EventArgs e)
        {
            ItemContainerGenerator gen = sender as ItemContainerGenerator;
            if (gen != null && gen.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                _SelectedItem(dgCurrency);
                // Unsubscribing makes this a one-shot, so later regenerations do not keep forcing
                // the selection back into view.
                gen.StatusChanged -= contGenDgCurrency_StatusChanged;
            }
        }

        void contGenTermCurr_StatusChanged(object sender, EventArgs e)
        {
            ItemContainerGenerator gen = sender as ItemContainerGenerator;
            if (gen != null && gen.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                _SelectedItem(dgTermCurr);
                gen.StatusChanged -= contGenTermCurr_StatusChanged;
            }
        }

        private void DgCurrency_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // If sender is not a DataGrid the cast yields null, which _SelectedItem ignores.
            _SelectedItem(sender as DataGrid);
        }

        private void _SelectedItem(DataGrid dg)
        {
            if (dg != null && dg.SelectedItem != null)
            {
                DependencyObject ob = ContainerFromItem(dg, dg.SelectedItem);
                DataGridRow dgr = ob as DataGridRow;
                // Rows already visible are left alone, so focus only moves when the row has to be
                // brought into view.
                if (dgr != null && !dgr.IsVisible)
                {
                    dgr.Focus();
                    dgr.BringIntoView();
                }
            }
        }

        /// <summary>
        /// Returns control's own container for o if it has one, else searches each generated child
        /// container that is itself an ItemsControl, stopping at the first hit; null when nothing
        /// matches or either argument is null.
        /// </summary>
        private DependencyObject ContainerFromItem(ItemsControl control, object o)
        {
            DependencyObject container = null;
            if (control != null && o != null)
            {
                container = control.ItemContainerGenerator.ContainerFromItem(o);
                if (container == null)           
                    for (int i = 0; i < control.Items.Count; i++)
                    {
                        DependencyObject dep = null;
                        try
                        {
                            dep = control.ItemContainerGenerator.ContainerFromIndex(i);
                        }
                        catch
                        {
                            // Ends the search if the generator throws for an index; container is
                            // always null here, since a non-null result breaks the loop first.
                            return container;
                        }

                        // Null children, such as virtualized rows without containers, are skipped;
                        // only ItemsControl children can hold o deeper down.
                        if (dep != null && dep is ItemsControl)
                        {
                            container = ContainerFromItem(dep as ItemsControl, o);
                            if (container != null) break;
                        }
                    }
            }
            return container;
        }
    }
}
