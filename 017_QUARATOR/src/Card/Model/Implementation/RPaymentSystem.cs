/*
 * A payment system identified only by its flag string. CardProgramms filters the shared
 * AllCardPrograms cache down to the programs with that flag and keeps the result on this instance.
 * The load hook is overridden with an empty body, so no stored data is read for a payment system.
 * Equality and hashing both depend on ID alone.
 */
using System.Linq;
using QUARATOR.Business.Card;
using QUARATOR.Common;

namespace QUARATOR.Card.Model.Implementation
{
    public class RPaymentSystem : RBaseObject, IPaymentSystem
    {
        #region IPaymentSystem Members
        private string paymentSystemFlag;
        public string ID
        {
            get
            {
                return paymentSystemFlag;
            }
            set
            {
                paymentSystemFlag = value;
                NotifyPropertyChanged(() => ID);
                NotifyPropertyChanged("Changed");
            }
        }

        private RCardProgrammCollection cardProgramms;
        public RCardProgrammCollection CardProgramms
        {
            get
            {
                // With a null or empty ID, no filtering is done and null is returned. Otherwise
                // the filtered list is built once per instance, so programs that reach the shared
                // cache later are not included.
                if (cardProgramms == null && !string.IsNullOrEmpty(ID))
                {
                    var allCardProgs = RCardProgramCollectionPull.AllCardPrograms;
                    // Matching uses ordinal string equality, so flags differing only in case do
                    // not match.
                    var allCardProgsFiltered = allCardProgs.Where(p => p.PaymentSystem == ID).ToList();
                    cardProgramms = new RCardProgrammCollection(allCardProgsFiltered);
                }
                return cardProgramms;
            }
        }
        #endregion

        #region  Constructor      
        public RPaymentSystem(string Id)
        {
            ID = Id;
            New = true;
        }

        /// <summary>
        /// Nothing is read here; the object's only data is the ID given to the constructor.
        /// </summary>
        protected override void VirtLoad(IRSaveProvider pConnection)
        {

        }

        public override bool Equals(object obj)
        {
            RPaymentSystem model = obj as RPaymentSystem;
            if (model == null)
            {
                return false;
            }
            return model.ID == this.ID;
        }
        public override int GetHashCode()
        {
            // Requires a non-null ID; equal IDs give equal hashes, consistent with Equals.
            return ID.GetHashCode();
        }
        #endregion
    }
}
