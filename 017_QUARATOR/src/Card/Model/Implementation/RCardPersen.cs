/*
 * A card subtype whose constructors both end in Initialise, fixing TypeID at 620, while the
 * override reports 160 to the base class. The id constructor passes the id to the base and also
 * calls SetID; the parameterless one marks the object New.
 */
using QUARATOR.Business.Core;
using QUARATOR.Business.Card;
using QUARATOR.Business.BusinessLogic;
using QUARATOR.Common;
using System.Linq.Expressions;

namespace QUARATOR.Card.Model.Implementation
{
    public class RCardPersen : RCardBase
    {
        #region  Constructor      
        internal RCardPersen(decimal id)
            : base(id)
        {
            SetID(id);
            Initialise();
        }
        internal RCardPersen() : 
            base() 
        {
            // Only this constructor sets New; the id constructor leaves that flag to the base.
            New = true;
            Initialise();
        }
        #endregion

        private void Initialise()
        {
            TypeID = 620;
        }
        protected override long VirtGetB88TypeID () { 
            return 160; 
        }
     
    }
}
