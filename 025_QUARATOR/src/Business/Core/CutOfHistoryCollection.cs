using System;
using System.Linq;
using QUARATOR.Core;
using QUARATOR.Common;

namespace QUARATOR.Business.Core
{
    /// <summary>
    /// Коллекция AutoCutOfHistory, загруженных для объекта
    /// </summary>
    public class CutOfHistoryCollection : QUARATOR.Collection.ObservableCollectionWithViewFactory<ICutOfHistory>, ICutOfHistoryCollection
    {
        /// <summary>
        /// Найти элемент истории по его идентификатору
        /// </summary>
        /// <param name="id">Идентификатор</param>
        /// <returns>
        /// Элемент (или null, если не найдено)
        /// </returns>
        public ICutOfHistory FindByID(Decimal id)
        {
            ICutOfHistory result = null;
            for (int i = 0; i < Count; i++)
            {
                // Linear scan; the first match wins when IDs repeat, and null is returned for an
                // empty collection.
                if (this[i].ID == id)
                {
                    result = this[i];
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// Найти элемент истории по предыдущим(!) историческим индексом типовой операции
        /// </summary>
        /// <param name="optp"></param>
        /// <returns></returns>
        public ICutOfHistory FindByPrevOPTP(Decimal optp)
        {
            // Newest ChangeDate first, so the latest record with this OPTP is returned. A null
            // ChangeDate sorts last in descending order.
            foreach (ICutOfHistory aoch in this.OrderByDescending(t => t.ChangeDate))
            {
                if (aoch.OPTP == optp)
                {
                    return aoch;
                }
            }
            return null;
        }

        /// <summary>
        /// Найти первый объект АИ (объект, до которого предыдущего нет)
        /// </summary>
        /// <returns></returns>
        public ICutOfHistory GetFirstCutOfHistory()
        {
            // Oldest first; the first record with no previous link is returned. A
            // PreviousCutOfHistoryID that is set always gives a non-null link, even if that record
            // is not loaded.
            foreach (ICutOfHistory t in this.OrderBy(t => t.ChangeDate))
            {
                if (t.PreviousCutOfHistory == null)
                {
                    return t;
                }
            }
            return null;
        }

    }
}
