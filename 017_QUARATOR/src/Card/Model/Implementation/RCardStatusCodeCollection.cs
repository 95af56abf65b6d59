/*
 * A collection of status codes, read through the procedure named in its attribute or built from an
 * existing sequence. GetByStatusCode finds a code by its indicator, with ordinal, case-sensitive
 * matching, and returns the first match or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Business.Card;
using QUARATOR.Common;

namespace QUARATOR.Card.Model.Implementation
{
    [RReadCollectionAttribute("rcard_net.CardStatusCode_Get", RReadMethod.ByConnection)]
    public class RCardStatusCodeCollection : RBaseObjectCollection<ICardStatusCode>, ICardStatusCodeCollection
    {
        #region  Constructor      
        public RCardStatusCodeCollection()
            : base()
        {
        }
        public RCardStatusCodeCollection(IEnumerable<ICardStatusCode> coll)
            : base(coll)
        {
        }
        #endregion

        public ICardStatusCode GetByStatusCode(string exceptionIndicator)
        {
            // For RCardStatusCode items the indicator getter never yields null, so a null argument
            // simply finds no match.
            return this.Where(v => v.ExceptionIndicator.Equals(exceptionIndicator)).FirstOrDefault();
        }
    }
}
