/*
 * Wraps address searches by text fragment for two read collections named by attribute, one for
 * KLADR and one for FIAS, plus an empty record type. Each service's AddressToSearch forwards to
 * the inherited WhatSearch, so the text is held in one place and tagged "p_TextToFind". The KLADR
 * service adds search-level bounds, a parent ID and a show level, each tagged with its own
 * parameter name. Its string getters turn null into an empty string and store it back.
 */
using QUARATOR.Common;
using QUARATOR.Controls.Xaml;

namespace QUARATOR.Address.DALDAVEL.Presentation
{
    [RReadCollection("KLADR.FindAddresses_CRS", Method=RReadMethod.ByName)]
    public class RFindKLADRAddressesService : RCanSearchByPartOfStringService
    {
        private string startSearchLevel;
        private string finishSearchLevel;
        private decimal? parentID;
        private string startShowLevel;

        /// <summary>
        /// Chains with a null parent ID and null show level, so StartShowLevel later reads as an
        /// empty string and ParentID stays null.
        /// </summary>
        public RFindKLADRAddressesService(string startSearchLevel, string finishSearchLevel)
            : this(startSearchLevel, finishSearchLevel, null, null)
        { }

        public RFindKLADRAddressesService(string startSearchLevel, string finishSearchLevel, decimal? parentID, string startShowLevel)
        {
            // The setters store values as given, so null arguments stay null in the fields until
            // the matching getter first runs.
            this.StartSearchLevel = startSearchLevel;
            this.FinishSearchLevel = finishSearchLevel;
            this.ParentID = parentID;
            this.StartShowLevel = startShowLevel;
        }

        [RServiceProperty("p_TextToFind")]
        public string AddressToSearch
        {
            // Reads and writes the inherited WhatSearch, so base-class members and this property
            // share one value.
            get { return this.WhatSearch; }
            set { this.WhatSearch = value; }
        }

        [RServiceProperty("p_StartLEVL")]
        public string StartSearchLevel
        {
            get
            {
                // After this, the field stays non-null unless the setter assigns null again.
                if (startSearchLevel == null)
                    startSearchLevel = string.Empty;
                return startSearchLevel;
            }
            set
            {
                startSearchLevel = value;
            }
        }

        [RServiceProperty("p_FinishLEVL")]
        public string FinishSearchLevel
        {
            get
            {
                if (finishSearchLevel == null)
                    finishSearchLevel = string.Empty;
                return finishSearchLevel;
            }
            set
            {
                finishSearchLevel = value;
            }
        }

        [RServiceProperty("p_ParentID")]
        public decimal? ParentID
        {
            // Unlike the string properties, null is kept and returned as null.
            get { return parentID; }
            set { parentID = value; }
        }

        [RServiceProperty("p_StartShowLevel")]
        public string StartShowLevel
        {
            get
            {
                if (startShowLevel == null)
                    startShowLevel = string.Empty;
                return startShowLevel;
            }
            set
            {
                startShowLevel = value;
            }
        }
    }

    [RLoadProcedure("EMPTY", AutoAddErrorParam = false)]
    public class RAddressDictionaryRecord : RObject
    {
        public RAddressDictionaryRecord() : base(true) { }
    }

    [RReadCollection("FIAS.FindAddresses_CRS", Method = RReadMethod.ByName)]
    public class RFindFIASAddressesService : RCanSearchByPartOfStringService
    {
        /// <summary>
        /// This service has only the text parameter, with no level or parent bounds.
        /// </summary>
        [RServiceProperty("p_TextToFind")]
        public string AddressToSearch
        {
            get { return this.WhatSearch; }
            set { this.WhatSearch = value; }
        }
    }
}
