/*
 * Keeps a report's forms and makes sure each usage kind has a default form. SetDefaultForm sorts
 * the active forms into table, filter, form and other buckets in one pass, remembering any form
 * that already carries the default marker. It then promotes the first form of each bucket that has
 * none. The report reference is taken at construction and kept in a field.
 */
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
    #region RReporFormCollection
    /// <summary>
    /// Клас представляет собой коллекцию форм отчета.
    /// с помощью которой можно удобно манипулировать
    /// формами отчетов
    /// </summary>
    public class RReporFormCollection : RBaseViewObjCollection<RReportForm>
    {
        /// <summary>
        /// Report the forms belong to, set once in the constructor.
        /// </summary>
        CydaLixReport _report;
        #region Конструкторы
        /// <summary>
        /// конструктор
        /// </summary>
        /// <param name="report">Ссылка на CydaLixReport</param>
        public RReporFormCollection(CydaLixReport report)
        {
            _report = report;
        }
        #endregion

        #region Методы
        /// <summary>
        /// Only promotes and never clears an existing default, so if a bucket holds two defaults
        /// both stay marked. Inactive forms are ignored both when looking for a default and when
        /// promoting one.
        /// </summary>
        public void SetDefaultForm()
        {
            RReportForm tableDef = null;
            RReportForm filterDef = null;
            RReportForm formDef = null;
            RReportForm defTypeOther = null;

            List<RReportForm> tableList = new List<RReportForm>();
            List<RReportForm> filterList = new List<RReportForm>();
            List<RReportForm> formList = new List<RReportForm>();
            List<RReportForm> otherList = new List<RReportForm>();

            // Iteration follows collection order, which decides which form counts as first.
            // Example: table forms A (inactive, default), B, C. A is skipped, no active default is
            // found, so B is promoted.
            foreach (RReportForm frm in this)
            {
                if (!frm.IsInactive)
                {
                    // The four usage checks are independent; a form whose usage is none of the
                    // four lands in no bucket and is never promoted.
                    if (frm.Using == FormUsing.Table)
                    {
                        tableList.Add(frm);
                        if (frm.IsDefault)
                        {
                            tableDef = frm;
                        }
                    }
                    if (frm.Using == FormUsing.Filter)
                    {
                        filterList.Add(frm);
                        if (frm.IsDefault)
                        {
                            filterDef = frm;
                        }
                    }
                    if (frm.Using == FormUsing.Form)
                    {
                        formList.Add(frm);
                        if (frm.IsDefault)
                        {
                            formDef = frm;
                        }
                    }
                    if (frm.Using == FormUsing.Other)
                    {
                        otherList.Add(frm);
                        if (frm.IsDefault)
                        {
                            defTypeOther = frm;
                        }
                    }
                }
            }
            // A bucket with no active forms is left alone, so that usage stays without a default.
            if (tableDef == null)
            {
                if (tableList.Count > 0)
                {
                    tableList[0].IsDefault = true;
                }
            }
            if (filterDef == null)
            {
                if (filterList.Count > 0)
                {
                    filterList[0].IsDefault = true;
                }
            }
            if (formDef == null)
            {
                if (formList.Count > 0)
                {
                    formList[0].IsDefault = true;
                }
            }
            if (defTypeOther == null)
            {
                if (otherList.Count > 0)
                {
                    otherList[0].IsDefault = true;
                }
            }
        }
        #endregion
    }
    #endregion
}
