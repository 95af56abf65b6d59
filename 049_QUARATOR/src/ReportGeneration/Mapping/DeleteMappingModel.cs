/*
 * Confirms and deletes the given mappings, all inside the constructor, then terminates the owning
 * activity whatever the answer was. One pooled provider serves all deletions, but each mapping
 * gets its own transaction. A failure rolls back and reports only that mapping, and the loop goes
 * on to the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.TypeManager.Mapping;
using QUARATOR.TypeManager.Report;

namespace QUARATOR.ReportGeneration.Mapping
{
    public class DeleteMappingModel : QUARATOR.ViewModel.Core.RBaseViewModel
    {
        public DeleteMappingModel(IActivity activity, List<decimal> selection)
            : base(activity)
        {
            StringBuilder message = new StringBuilder(100);
            int counter = 0;
            foreach (decimal id in selection)
            {
                message.AppendLine(string.Format("\"{0}\"", RReportsList.GetFullName(id)));
                ++counter;
                // The message lists at most 31 names. The counter passes 30 after the 31st name,
                // then "...." is added and the loop stops. The header still shows the full count,
                // so 40 selected gives 31 names, "...." and "40".
                if (counter > 30)
                {
                    message.AppendLine("....");
                    break;
                }
            }
            if (MessageBox.Show(string.Format("Удалить выбранные маппинги  {0}шт. {1}{2}",selection.Count,Environment.NewLine, message), "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Hand)==MessageBoxResult.Yes)
            {
                using (var prov = QUARATOR.Common.REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    foreach (decimal id in selection)
                    {
                        var mapping = new RMappingBase(id);
                        prov.BeginTransaction((activity as RBasePhaseActivity).ScriptState);
                        try
                        {
                            mapping.Delete(prov);
                            prov.Commit();
                        }
                        catch (Exception e)
                        {
                            prov.Rollback();
                            // The error message names the failing ID and wraps the original
                            // exception as its inner exception.
                            QUARATOR.Common.REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка удаления маппинга ID=" + id, e));
                        }
                    }
                }
            }

            this.Activity.Terminate();
        }
    }
}
