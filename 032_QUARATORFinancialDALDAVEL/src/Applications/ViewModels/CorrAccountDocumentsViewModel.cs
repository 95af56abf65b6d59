/*
 * Grid view model for documents of a correspondent account. The title is rebuilt each time the
 * collection starts filling, from the CorrAcc parameter and, when enabled, the OPDT date.
 */
using System;

using QUARATOR.Activity.Core;
using QUARATOR.Collection;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
 
namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    public class CorrAccountDocumentsViewModel: DataGridViewModel
    {
        public CorrAccountDocumentsViewModel(IVisualActivity activity, CYDALIXCollection sqlCollection, CydaLixReport report)
            : base(activity, sqlCollection, report)
        {
            SqlCollection.CollectionFillStarted += new EventHandler(sqlCollection_CollectionFillStarted);
            Title = "Выписка по счету";
        }

        void sqlCollection_CollectionFillStarted(object sender, EventArgs e)
        {
            // The 20-digit mask groups the account number, e.g. 12345678901234567890 becomes
            // "12345-678-9-0123-4567890".
            Title = "Документы по корсчету № " + String.Format("{0:00000-000-0-0000-0000000}", Convert.ToDecimal(SqlCollection.Parameters["CorrAcc"].Value));
            if (SqlCollection.Parameters["OPDT"].IsEnabled)
            {
                // The date is added only when the OPDT parameter is enabled, using the short date
                // format.
                Title += " за " + String.Format("{0:d}", SqlCollection.Parameters["OPDT"].Value);
            }
        }

      
    }
}
