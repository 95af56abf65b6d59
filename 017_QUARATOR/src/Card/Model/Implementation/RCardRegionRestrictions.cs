/*
 * A model of region restrictions: an acquirer network type and three currency permission flags.
 * Each setter stores its value and raises a property-changed notification. Unlike the loaded
 * records, the getters return their fields with no load check, so the values live only in memory.
 * RCardRegionRestrictionsCollection matches entries by network type.
 */
using QUARATOR.Business.Card;
using QUARATOR.Common;

namespace QUARATOR.Card.Model.Implementation
{
    public class RCardRegionRestrictions : RBaseObject, ICardRegionRestrictions
    {
        #region ICardRegionRestrictions Members

        /// <summary>
        /// The network type is the key that FindByAquirerNet and CopyTo use to match entries
        /// between collections.
        /// </summary>
        private CardOnlineAquirerNetTypes aquirerNet;
        public CardOnlineAquirerNetTypes AquirerNet
        {
            get { return aquirerNet; }
            set
            {
                aquirerNet = value;
                RaisePropertyChanged(() => AquirerNet);
            }
        }

        /// <summary>
        /// The three permission flags are independent of one another; CopyTo copies all three and
        /// leaves the network type as it is.
        /// </summary>
        private bool permitCardCurrency;
        public bool PermitCardCurrency
        {
            get { return permitCardCurrency; }
            set
            {
                permitCardCurrency = value;
                RaisePropertyChanged(() => PermitCardCurrency);
            }
        }

        private bool permitCountryCurrency;
        public bool PermitCountryCurrency
        {
            get { return permitCountryCurrency; }
            set
            {
                permitCountryCurrency = value;
                RaisePropertyChanged(() => PermitCountryCurrency);
            }
        }

        private bool permitAlienCurrency;
        public bool PermitAlienCurrency
        {
            get { return permitAlienCurrency; }
            set
            {
                permitAlienCurrency = value;
                RaisePropertyChanged(() => PermitAlienCurrency);
            }
        }

        #endregion
    }
}
