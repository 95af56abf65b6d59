/*
 * Data-grid view model for the operator monitor that rebuilds the window title each time the
 * collection starts filling. The title shows the DATE parameter and, when the N67ACCN parameter is
 * enabled and set, its account values.
 */
using System;
using System.Linq;
using System.Windows;
using QUARATOR.Activity.Core;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.ViewModel.Core;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.CoreActivities.Form;
using QUARATOR.Business.TypeManager.Report;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
  public class OperatorMonitorViewModel: DataGridViewModel
  {
    #region Constructor

    public OperatorMonitorViewModel(IVisualActivity activity, CYDALIXCollection sqlCollection, CydaLixReport report)
      : base(activity, sqlCollection, report)
    {
      SqlCollection.CollectionFillStarted +=
        new EventHandler(sqlCollection_CollectionFillStarted);
      Title = "Монитор Операциониста";
    }

    private void sqlCollection_CollectionFillStarted(object sender, EventArgs e)
    {
      Title = "Монитор Операциониста";
      // The {0:d} format renders the date in the current culture's short date pattern.
      Title += " на " + String.Format("{0:d}", SqlCollection.Parameters["DATE"].Value);

      if (SqlCollection.Parameters["N67ACCN"].IsEnabled)
        if (SqlCollection.Parameters["N67ACCN"].Value != null)
        {
          // One value gets the singular account label, several get the plural label with a colon.
          if (SqlCollection.Parameters["N67ACCN"].Values.Count == 1)
            Title += ", по счету " ;
          else if (SqlCollection.Parameters["N67ACCN"].Values.Count > 1)
            Title += ", по счетам: ";

          // i counts the values written so far, and a separator follows every value except the
          // last. For example, values A, B and C become "A, B, C".
          Int32 i = 1;
          foreach (var item in SqlCollection.Parameters["N67ACCN"].Values)
          {
            Title += item;
            if (i < SqlCollection.Parameters["N67ACCN"].Values.Count)
            {
              Title += ", ";
              i++;
            }
          }
        }
    }
    #endregion

  }

 
}
