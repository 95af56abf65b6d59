/*
 * A collection of card programs, read through the procedure named in its attribute. The second
 * constructor builds one from an existing sequence, as RPaymentSystem does for the programs of one
 * payment system.
 */
using System.Collections.Generic;
using QUARATOR.Common;

namespace QUARATOR.Card.Model.Implementation
{
    [RReadCollectionAttribute("rcard_net.CardProgram_GetCRS", RReadMethod.ByConnection)]
    public class RCardProgrammCollection : RBaseObjectCollection<RCardProgramm>
    {
        #region  Constructor      
        public RCardProgrammCollection()
            : base()
        {
        }
        public RCardProgrammCollection(IEnumerable<RCardProgramm> coll)
            : base(coll)
        {
        }
        #endregion
    }
}
