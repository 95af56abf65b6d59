/*
 * Holds additional-info items for one owner object. The read attribute ties loading to a service
 * call whose object and type ID parameters come from the owner's ID and TypeID. LoadData sets the
 * owner, loads one item with category 1, and keeps it only if it returned binary info.
 */
using QUARATOR.Common;
using QUARATOR.Business.Payment;
namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    [RReadCollection("ADDINFO.GetInstantBinary_CRS", Method = RReadMethod.SmartCollectionRead, AutoAddErrorParam = false)]
    class InstantBinaryInfoAddInfoCollection:RBaseObjectCollection<InstantBinaryInfoAddInfo>
    {
        RObject owner;

        public InstantBinaryInfoAddInfoCollection()
        {
        }
        public InstantBinaryInfoAddInfoCollection(RObject owner) :this()
        {
            this.Owner = owner;
        }

        public RObject Owner
        {
            get
            {
                return this.owner;
            }
            set
            {
                this.owner = value;
            }
        }

        /// <summary>
        /// Reads owner.ID directly, so Owner must be set before the service read uses this
        /// parameter.
        /// </summary>
        [RServiceProperty("p_ObjectID")]
        private decimal OwnerID
        {
            get
            {
                return owner.ID;
            }
        }

        [RServiceProperty("p_ObjectTypeID")]
        private decimal OwnerTypeID
        {
            get
            {
                return owner.TypeID;
            }
        }

        public void LoadData(RBaseOnlineRemittance remittance)
        {
            // Clearing first means repeated calls leave at most one item.
            this.Clear();
            Owner = remittance;
            var instanceInfo = new InstantBinaryInfoAddInfo();
            instanceInfo.OwnerTypeID = remittance.TypeID;
            instanceInfo.OwnerID = remittance.ID;
            instanceInfo.CategiryID = 1;
            instanceInfo.Load();
            // A loaded item with empty BinaryInfo is dropped, leaving the collection empty; a null
            // value is still added.
            if (instanceInfo.BinaryInfo != string.Empty)
            {
                this.Add(instanceInfo);
            }
        }
    }
}
