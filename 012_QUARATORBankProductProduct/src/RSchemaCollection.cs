/*
 * Collects IShema items and lets callers find one by its ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Collection;
using QUARATOR.Business.Core;
using QUARATOR.Data.SQL;
using QUARATOR.Business.Agree;
using QUARATOR.BankProduct.Product.Service;

namespace QUARATOR.BankProduct.Product
{
    #region Коллеция клиентских хранимок относящихся к продукту
    /// <summary>
    /// Коллеция клиентских правил расчета сумм взимаемы средств
    /// </summary>
    public class RSchemaCollection : RObjectCollection<IShema>
    {
        #region Constructors
        /// <summary>
        /// создаёт экземпляр класса RSchemaCollection
        /// </summary>
        public RSchemaCollection() :
            base()
        {
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns the first item whose ID equals p_nINCD, or null when none matches or the
        /// collection is empty; later items with the same ID are never returned.
        /// </summary>
        public IShema FindByID(decimal p_nINCD)
        {
            List<IShema> _FindColl = this.Where(entry => entry.ID == p_nINCD).ToList();
            if (_FindColl.Count() > 0) return _FindColl[0];
            return null;
        }
        #endregion
    }
    #endregion
}
