/*
 * Reads the selection of an ISelectedItems view model and exposes it as data-row wrappers: all
 * selected wrappers, the single selected one, and a flag for each. Every property recomputes from
 * the current selection, so nothing is cached.
 */
using System.Collections.Generic;

using QUARATOR.Collection;

namespace QUARATOR.Client.DALDAVEL.Applications.ViewModels
{
    public class SelectedRowsHelper
    {
        public SelectedRowsHelper(ISelectedItems vm)
        {
            ViewModel = vm;
        }
        
        private ISelectedItems ViewModel { get; set; }

        public IList<CYDALIXDataRowWrapper> SelectedRowsWrappers
        {
            get
            {
                // A null or empty selection gives null, not an empty list. Items that aren't
                // wrappers are skipped, so a selection without any wrappers returns an empty list,
                // and SelectedRowsExist is then true.
                if (this.ViewModel.SelectedItems == null)
                {
                    return null;
                }

                if (this.ViewModel.SelectedItems != null && this.ViewModel.SelectedItems.Count == 0)
                {
                    return null;
                }

                IList<CYDALIXDataRowWrapper> resultRows = new List<CYDALIXDataRowWrapper>();
                
                foreach (object tmp in this.ViewModel.SelectedItems)
                {
                    var selectedRow = tmp as CYDALIXDataRowWrapper;
                    if (selectedRow != null)
                    {
                        resultRows.Add(selectedRow);
                    }
                }
                return resultRows;
            }
        }

        public CYDALIXDataRowWrapper SelectedRowWrapper
        {
            get
            {
                // Only exactly one wrapper counts; two or more give null.
                if (SelectedRowsWrappers == null || SelectedRowsWrappers.Count != 1)
                {
                    return null;
                }

                return SelectedRowsWrappers[0];
            }
        }

        public bool SelectedRowExist
        {
            get { return SelectedRowWrapper != null; }
        }

        public bool SelectedRowsExist
        {
            get { return SelectedRowsWrappers != null; }
        }
    }
}
