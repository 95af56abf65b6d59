/*
 * Holds countries read by a custom collection procedure that keys rows on the b78cntr column. The
 * parameterless constructor loads immediately, while the other wraps an existing sequence without
 * loading. CountryCollection builds a shared list once by loading all rows, taking each out of
 * edit mode, then wrapping them ordered by Name, and reuses that list on later calls.
 */
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Core.Attributes;

namespace QUARATOR.Business.Address
{
	/// <summary>
    /// Коллекция стран.
    /// </summary>
    [RReadCollection("ADRESS.CountriesCollection", AutoAddErrorParam = false, Method = RReadMethod.Custom, ColID = "b78cntr")]
    public class RCountryCollection : RObjectCollection<ICountry>, ICountryCollection
    {
        private static RCountryCollection m_CountryCollection;

        /// <summary>
        /// Коллекция с пустым элементом
        /// </summary>
        public static ICountryCollection CountryCollection
        {
            get
            {
                if (m_CountryCollection == null)
                {
                    RCountryCollection list = new RCountryCollection();
                    foreach (RCountry item in list)
                    {
                        item.IsEditMode = false;
                    }
                    m_CountryCollection = new RCountryCollection(list.OrderBy(i => i.Name));
                }
                return m_CountryCollection;
            }
        }


        #region constructors
        public RCountryCollection() : base()
        {
            this.Load();
        }

        public RCountryCollection(IEnumerable<ICountry> coll): base(coll)
        {
        }

        #endregion constructors
        public ICountry Find(decimal cntr)
        {
            ICountry result = null;
            try
            {
                // This returns the first country whose ID matches. It returns null when none
                // matches, and any exception raised during the search is also turned into null.
                result = this.FirstOrDefault(p => p.ID == cntr);
            }
            catch
            {
                result = null;
            }
            return result;
        }
    }
}
