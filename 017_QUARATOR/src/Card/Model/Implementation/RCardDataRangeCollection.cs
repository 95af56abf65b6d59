/*
 * Holds card ranges read by RCARD_NET.CardRanges_GetCRS and lets callers look one up by ID or
 * narrow the list in place. FilterEdit drops ranges that do not contain a given department and
 * then applies FilterCreate, which drops ranges whose Include flag is false. Both filters change
 * this collection itself rather than returning a new one.
 */
using System.Collections.Generic;
using QUARATOR.Business.Card;
using QUARATOR.Business.Core;
using QUARATOR.Business.Client;
using QUARATOR.Common;
using QUARATOR.Core.Collection;


namespace QUARATOR.Card.Model.Implementation
{
    #region RCardDataRangeCollection
    /// <summary>
    /// Коллекция диапазонов карт
    /// </summary>
    [RReadCollection("RCARD_NET.CardRanges_GetCRS", "B62IBRC", RReadMethod.Procedure)]
    public class RCardDataRangeCollection : RObjectCollection<ICardRange>, ICardDataRangeCollection
    {
        #region Конструкторы

        public RCardDataRangeCollection(IEnumerable<ICardRange> coll)
            : base(coll)
        { }

        public RCardDataRangeCollection()
        {
        }
        #endregion

        #region ICardDataRangeCollection Members

        /// <summary>
        /// Получить диапазон
        /// </summary>
        /// <param name="dataRangeCode"> Код диапазона </param>
        /// <returns>Диапазон</returns>
        public ICardRange getDataRange(decimal dataRangeCode)
        {

            // Stays null when no range has the requested ID; if IDs repeat, the first match in
            // collection order wins.
            RCardRange dataRangeObject = null;
            foreach (RCardRange dr in this)
            {
                if (dr.ID == dataRangeCode)
                {
                    dataRangeObject = dr;
                    break;
                }
            }
            return dataRangeObject;
        }

        #endregion
        #region Методы фильтрации для диапазонов карт
        public void FilterEdit(decimal DepartmentID)
        {

            // After RemoveAt the next item shifts into index i, so i is decremented to check that
            // slot again; e.g. with A, B, C and A removed, B is checked at index 0.
            for (int i = 0; i < this.Count; i++)
            {
                RCardRange rcr = this[i] as RCardRange;
                if (!rcr.ContainDep(DepartmentID))
                {
                    this.RemoveAt(i);
                    i--;
                }
            }
            // A range survives only if it contains the department and also has Include set.
            FilterCreate();
       }

        public void FilterEdit(QUARATOR.Business.BankTopology.IDepartment Department)
        {
            // Department must also be an IBDObjectReference; its ID feeds the decimal overload.
            FilterEdit(((IBDObjectReference)Department).ID);
        }

        public void FilterCreate()
        {
            for (int i = 0; i < this.Count; i++)
            {
                RCardRange rcr = this[i] as RCardRange;
                if (!rcr.Include)
                {
                    this.RemoveAt(i);
                    i--;
                }
            }
        }
        #endregion
    }
    #endregion
}
