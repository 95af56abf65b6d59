/*
 * Code-behind that brings the selected row of two data grids, dgCurrency and dgExponent, into
 * view. The constructor hooks each grid's ItemContainerGenerator so that once rows first reach
 * ContainersGenerated, _SelectedItem runs for that grid and the handler detaches itself.
 * DgCurrency_OnSelectionChanged repeats the step for whichever DataGrid raised it. _SelectedItem
 * finds the row through ContainerFromItem, which falls back to a recursive search through nested
 * item controls when the grid has no direct container.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace QUARATOR.BankTopology.DALDAVEL.Applications.Views
{
    public partial class TypeTerminalView
    {
        public TypeTerminalView()
        {
            InitializeComponent();

            // Hooked after InitializeComponent because the grids exist only once the XAML has
            // loaded, and no rows exist until generation completes.
            dgCurrency.ItemContainerGenerator.StatusChanged += contGenDgCurrency_StatusChanged;
            dgExponent.ItemContainerGenerator.StatusChanged += contGenDgExponent_StatusChanged;
        }

        void contGenDgCurrency_StatusChanged(object sender, EventArgs e)
        {
            ItemContainerGenerator gen = sender as ItemContainerGenerator;
            if (gen != null && gen.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                _SelectedItem(dgCurrency);
                // Detaching makes this run once, so later regenerations do not keep pulling the
                // selection back into view.
                gen.StatusChanged -= contGenDgCurrency_StatusChanged;
            }
        }

        void contGenDgExponent_StatusChanged(object sender, EventArgs e)
        {
            ItemContainerGenerator gen = sender as ItemContainerGenerator;
            if (gen != null && gen.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                _SelectedItem(dgExponent);
                gen.StatusChanged -= contGenDgExponent_StatusChanged;
            }
        }

        private void DgCurrency_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A non-DataGrid sender becomes null through the cast, and _SelectedItem then does
            // nothing.
            _SelectedItem(sender as DataGrid);
        }

        private void _SelectedItem(DataGrid dg)
        {
            if (dg != null && dg.SelectedItem != null)
            {
                DependencyObject ob = ContainerFromItem(dg, dg.SelectedItem);
                DataGridRow dgr = ob as DataGridRow;
                // Rows already visible are skipped, so focus moves only when the row has to be
                // scrolled into view.
                if (dgr != null && !dgr.IsVisible)
                {
                    dgr.Focus();
                    dgr.BringIntoView();
                }
            }
        }

        /// <summary>
        /// Returns control's own container for o when available, otherwise recurses into each
        /// generated child container that is an ItemsControl and stops at the first match; null
        /// when nothing matches or either argument is null.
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
                            // A throwing generator ends the search; container is always null at
                            // this point because any non-null result breaks the loop before.
                            return container;
                        }

                        // Null children, such as virtualized rows with no container, are skipped;
                        // only ItemsControl children can contain o further down.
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
