/*
 * Wraps each course of a business course collection in a checkable display row, and keeps the
 * source collection for later lookups. InitializeByLastCourse loads the latest courses for the
 * same exchange rate and effective date and offers each one to its row. InitializeByNextCourse
 * unchecks every row, which switches each row back to its own course.
 */
using RBLL = QUARATOR.Business.Money;
using RCore = QUARATOR.Core;
using System.Collections.ObjectModel;
using RCommon = QUARATOR.Common;


namespace QUARATOR.Money.Applications.ViewModels
{
    public class RVisualValidCurrencyCourcesCollection : ObservableCollection<RVisualValidCurrencyCourse>
    {
        /// <summary>
        /// Keeps the source collection so the last-course query can reuse its exchange rate id and
        /// effective date.
        /// </summary>
        private RBLL.RRCurrencyCourcesOnDateCollection m_CurCoursesCollection;
       
        public RVisualValidCurrencyCourcesCollection(RBLL.RRCurrencyCourcesOnDateCollection coll) 
        {
            foreach (RBLL.RCurrencyCourseOnDate c in coll)
            {
                this.Add(new RVisualValidCurrencyCourse(c));
            }
            this.m_CurCoursesCollection  = coll;
        }

        public void InitializeByLastCourse()
        {
            // The last-date collection must be loaded before it is searched below.
            RBLL.RRCurrencyCourcesLastDateCollection lastCources = new RBLL.RRCurrencyCourcesLastDateCollection(m_CurCoursesCollection.IdExchangeRate,
                                                                                                                m_CurCoursesCollection.DateTimeEffective);
            lastCources.Load();
            foreach (RVisualValidCurrencyCourse course in this)
	        {
                // Rows are matched on base and second currency ids; when the lookup yields null,
                // GetToPrevious leaves that row as it was.
                course.GetToPrevious
                    (((RBLL.RRCurrencyCourcesOnDateCollection)(lastCources)).FindByBaseCurrAndCuee(course.Course.IdBaseCurrency, course.Course.IdSecondCurrency));
	        }          
        }
        public void InitializeByNextCourse()
        {
            foreach (RVisualValidCurrencyCourse course in this)
            {
                // Unchecking makes each row's Course go back to its NewCourse.
                course.IsChecked = false;
            }
        }
        public RBLL.RRCurrencyCourcesOnDateCollection CurCoursesCollection
        {
            get { return this.m_CurCoursesCollection; }
        }
    }
}
