/*
 * Asks the procedure ADRESS.ReferenceBook_GetRoot for the root element ID of one reference-book
 * type. The type goes in as p_nMBST and the ID comes back through the numeric output parameter
 * p_nPTID. AddressReferenceBookRootElement then turns that ID into a business object through the
 * object factory.
 */
using System.Data;
using QUARATOR.Common;
using QUARATOR.BusinessFactory;


namespace QUARATOR.Business.Address.ReferenceBooks.Services
{
    /// <summary>
    /// Сервис вспомогательный для получения корневого элемента справочника адресов.
    /// А именно для получения ид создаваемого корня.
    /// </summary>
    [RServiceName("ADRESS.ReferenceBook_GetRoot", AutoAddErrorParam = false)]
    internal class RGetAddressReferenceBookRootElementService : RExecServiceAdapter
    {
        private decimal nTypeID;
        private decimal? nAddressReferenceBookRootElementId;

        public RGetAddressReferenceBookRootElementService(decimal p_nTypeID)
        {
            this.TypeID = p_nTypeID;
        }

        [RServiceProperty("p_nMBST")]
        public decimal TypeID
        {
            get { return this.nTypeID; }
            private set { this.nTypeID = value; }
        }

        /// <summary>
        /// Nullable, so that "no ID returned" stays separate from an ID of zero.
        /// </summary>
        [RServiceProperty("p_nPTID", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Numeric)]
        private decimal? AddressReferenceBookRootElementId
        {
            get { return this.nAddressReferenceBookRootElementId; }
            set { this.nAddressReferenceBookRootElementId = value; }
        }

        [RNonServiceProperty]
        public RAddressReferenceBookElement AddressReferenceBookRootElement
        {
            get
            {
                // Before the output is filled, or when the procedure returns no value, there is no
                // ID, and the property gives null instead of asking the factory.
                if (this.AddressReferenceBookRootElementId.HasValue == false)
                {
                    return null;
                }

                // The as-cast gives null, rather than throwing, if the factory returns an object
                // of another type.
                return RBusinessObjectFactory.Current.GetObject
                    (this.AddressReferenceBookRootElementId.Value, typeof(RAddressReferenceBookElement)) as RAddressReferenceBookElement;
            }
        }
    }
}
