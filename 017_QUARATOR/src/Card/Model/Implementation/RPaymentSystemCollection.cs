/*
 * Holds payment systems, filled by RCardProgramCollectionPull.AllPaymentSystem with one entry per
 * distinct flag. GetByID finds a payment system by its flag string and returns the first match or
 * null.
 */
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Business.Card;
using QUARATOR.Common;

namespace QUARATOR.Card.Model.Implementation
{
    public class RPaymentSystemCollection : RBaseObjectCollection<IPaymentSystem>, IPaymentSystemCollection
    {
        public RPaymentSystemCollection()
            : base()
        {
        }
        public RPaymentSystemCollection(IEnumerable<RCardProgramm> coll)
            : base()
        {
        }
        public IPaymentSystem GetByID(string psfl)
        {
            return this.Where(p => p.ID == psfl).FirstOrDefault();
        }
    }
}
