/*
 * Extension queries over sequences of report forms: lookups by name, by flag, by usage and by the
 * default marker. Each method walks the sequence in order and either returns the first match or
 * builds a list, so results depend on the source order. Deleted, inactive and default states are
 * checked differently in each method, so callers must pick the one whose filter they need.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Xml.Serialization;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection;
using QUARATOR.Collection.Builder;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Interfaces;
using QUARATOR.Interfaces.Repository;
using QUARATOR.Print;
using QUARATOR.Unity.Core;
using QUARATOR.Unity.Services;
using QUARATOR.View.Core;
using QUARATOR.TypeManager;
using QUARATOR.TypeManager.Report;

namespace QUARATOR.Business.TypeManager.Report
{
    public static class FormHelper
    {
        /// <summary>
        /// Returns the first form whose name matches exactly (case-sensitive) and whose flags pass
        /// BitUtility.BitGet against the requested flags, skipping deleted forms. Inactive forms
        /// are not filtered out here. Returns null when nothing matches.
        /// </summary>
        public static RReportForm FindByNameAndType(this IEnumerable<RReportForm> forms, string name,RReportFormFlags flags)
        {
            foreach (RReportForm item in forms)
            {
                if (item.Name == name && BitUtility.BitGet(item.Flags, flags) && !item.Deleted)
                {
                    return item;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the first active form of the given usage that carries the default marker;
        /// deleted state is not checked. Returns null when no such form exists, for example before
        /// SetDefaultForm has run.
        /// </summary>
        internal static RReportForm GetDefault(this IEnumerable<RReportForm> forms, FormUsing fUsing)
        {
            foreach (RReportForm item in forms)
            {
                if (item.Using == fUsing && !item.IsInactive && item.IsDefault)
                {
                    return item;
                }
            }
            return null;
        }
        /// <summary>
        /// Counts active forms of the given usage; an empty sequence gives zero.
        /// </summary>
        internal static int Count(this IEnumerable<RReportForm> forms, FormUsing fUsing)
        {
            int i = 0;
            foreach (RReportForm item in forms)
            {
                if (item.Using == fUsing && !item.IsInactive)
                {
                    i++;
                }
            }
            return i;
        }
        /// <summary>
        /// Найти по типу
        /// </summary>
        /// <param name="flags"></param>
        /// <returns></returns>
        public static List<RReportForm> ByType(this IEnumerable<RReportForm> forms,RReportFormFlags flags)
        {
            List<RReportForm> list = new List<RReportForm>();
            // Locks on the sequence instance itself, so this only serializes against other code
            // that locks on the same collection object.
            lock (forms)
            {
                foreach (RReportForm item in forms)
                {
                    if (BitUtility.BitGet(item.Flags, flags) && !item.Deleted && !item.IsInactive)
                    {
                        // Default forms go to the front. For A, D (default), B the result is D, A,
                        // B. For A, D1, B, D2 it is D2, D1, A, B, so several defaults end up ahead
                        // of the rest in reverse encounter order.
                        if (item.IsDefault){ 
                            list.Insert(0, item);
                        }
                        else
                        {
                            list.Add(item);
                        }
                    }
                }
            }
            return list;
        }
        /// <summary>
        /// Возвращает первую из множества по определенному флагу по умолчанию
        /// </summary>
        /// <param name="flags"></param>
        /// <returns></returns>
        public static RReportForm FindFirstByType(this IEnumerable<RReportForm> forms, RReportFormFlags flags)
        {
            List<RReportForm> list = new List<RReportForm>();
            foreach (RReportForm item in forms)
            {
               if (item != null && BitUtility.BitGet(item.Flags, flags) && !item.Deleted)
                {
                    if (item.IsDefault)
                    {
                        return item;
                    }
                    else
                    {
                        list.Add(item);
                    }            
                }
            }
            if (list.Count > 0)
            {
                return list[0];
            }
            else
            {
                return null;
            }
        }
        
        /// <summary>
        /// Поиск формы по имени если all = false то удалённые игнорятся
        /// </summary>
        /// <param name="all">Все формы или только начавств.</param>
        public static IObject FindByName(this IEnumerable<IObject> forms, string name, bool all = true)
        {
            foreach (IObject item in forms)
            {
                if (!item.Deleted || all)
                {
                    if (string.Compare(item.Name, name, true) == 0)
                    {
                        return item;
                    }
                }
            }
            return null;
        }
    }

}
