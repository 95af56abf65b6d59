/*
 * Describes an address reference book search as a service class. Its attributes tie it to a read
 * collection name and tag each property with a parameter name. The search text is kept by the base
 * class rather than by a field here.
 */
#pragma warning disable 1591

#pragma warning disable 108

namespace QUARATOR.Address.DALDAVEL
{
    
    
    /// <summary>
    /// Customized interface to Web Data Service.
    /// </summary>
    [global::QUARATOR.Common.RReadCollection("ADRESS.ReferenceBook_FindAddressesCRS", Method=global::QUARATOR.Common.RReadMethod.Default)]
    public class RFindReferenceBookAddressesService : global::QUARATOR.Controls.Xaml.RCanSearchByPartOfStringService
    {
        private global::System.Decimal fieldReferenceTypeID;
        
        /// <summary>
        /// Nullable, so a caller can leave the start level unset. It stays null unless assigned,
        /// unlike ReferenceTypeID, which is zero after the parameterless constructor.
        /// </summary>
        private global::System.Nullable<global::System.Decimal> fieldStartSearchLevel;
        
        #region Constructors

		public RFindReferenceBookAddressesService()
		{
		}

        public RFindReferenceBookAddressesService(global::System.Decimal referenceTypeID) : this()
        {
            this.ReferenceTypeID = referenceTypeID;
        }

        /// <summary>
        /// Chains through the one-argument constructor, so ReferenceTypeID is assigned before
        /// AddressToSearch.
        /// </summary>
        public RFindReferenceBookAddressesService(global::System.Decimal referenceTypeID, global::System.String addressToSearch)
            : this(referenceTypeID)
        {
            this.AddressToSearch = addressToSearch;
        }
		#endregion

        #region Public Properties

        [global::QUARATOR.Common.RServiceProperty("p_DirectoryID")]
        public global::System.Decimal ReferenceTypeID
        {
            get
            {
                return this.fieldReferenceTypeID;
            }
            set
            {
                this.fieldReferenceTypeID = value;
            }
        }
        
        /// <summary>
        /// Has no backing field of its own. Reads and writes go through the base WhatSearch, so
        /// both names always see the same value.
        /// </summary>
        [global::QUARATOR.Common.RServiceProperty("p_TextToFind")]
        public global::System.String AddressToSearch
        {
            get
            {
                return base.WhatSearch;
            }
            set
            {
                base.WhatSearch = value;
            }
        }
        
        [global::QUARATOR.Common.RServiceProperty("p_StartLEVL")]
        public global::System.Nullable<global::System.Decimal> StartSearchLevel
        {
            get
            {
                return this.fieldStartSearchLevel;
            }
            set
            {
                this.fieldStartSearchLevel = value;
            }
        }
        #endregion
    }
}
#pragma warning restore 1591
