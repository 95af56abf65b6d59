/*
 * Asks ADRESS.GetFullAddressByTemplate for an owner object's full address text formatted by a
 * template, optionally for one address type. The text comes back in ResultAddress. Owner ID and
 * type are read from Owner whenever these parameters are read, so Owner must be non-null then.
 */
using System.Data;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Extensions;

namespace QUARATOR.Business.Address.Services
{
    [RServiceName("ADRESS.GetFullAddressByTemplate", AutoAddErrorParam = false)]
    internal class RGetObjectFullAddressService : RExecServiceAdapter
    {
        public RGetObjectFullAddressService(decimal templateID, RObject owner, decimal? specialAddressTypeID)
        {
            this.Owner = owner;
            this.TemplateID = templateID;
            this.SpecialAddressTypeID = specialAddressTypeID;
        }

        /// <summary>
        /// Владелец, по которому нужно получить адрес
        /// </summary>
        [RNonServiceProperty]
        public RObject Owner { get; set; }

        /// <summary>
        /// Иденификатор владельца
        /// </summary>
        [RServiceProperty("p_nMBID")]
        private decimal MBID
        {
            get
            {
                return this.Owner.ID;
            }
        }

        /// <summary>
        /// Тип владельца
        /// </summary>
        [RServiceProperty("p_nMBST")]
        private decimal MBST
        {
            get
            {
                return (decimal)this.Owner.TypeID;
            }
        }

        [RServiceProperty("p_nTEMP_ID")]
        private decimal TemplateID { get; set; }

        /// <summary>
        /// Nullable, so a call can be made without a specific address type.
        /// </summary>
        [RServiceProperty("p_nADRT")]
        private decimal? SpecialAddressTypeID { get; set; }

        /// <summary>
        /// An output parameter holding at most 2000 characters, filled by the call.
        /// </summary>
        [RServiceProperty("p_sAddress", Direction = ParameterDirection.Output, OutDbType = DbParameterType.NVarChar, Size = 2000)]
        public string ResultAddress { get; set; }
        /// <summary>
        /// Always sends an empty string.
        /// </summary>
        [RServiceProperty("p_sMIDS")]
        public string StringID => string.Empty;
    }
}
