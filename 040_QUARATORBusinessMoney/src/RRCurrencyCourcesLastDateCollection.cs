/*
 * Reuses the id and date parameters and the lookup method of the on-date collection, but its
 * RReadCollection attribute names COURSE.GetExchRLastCourses. The constructor writes the inherited
 * protected fields directly.
 */
using System;
using System.Xml.Serialization;

using QUARATOR.Common;
using QUARATOR.Core.Metadata.EntityModel;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.ViewModel;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Money
{
    [RReadCollection("COURSE.GetExchRLastCourses", ThisOnly = true)]
    public class RRCurrencyCourcesLastDateCollection : RRCurrencyCourcesOnDateCollection
    {
        public RRCurrencyCourcesLastDateCollection() { }
        public RRCurrencyCourcesLastDateCollection(decimal exchRateId, DateTime date)
        {
            m_IdExchangeRate = exchRateId;
            m_Date = date;
        }
    }
}
