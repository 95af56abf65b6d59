/*
 * Sends one contact's value and type ID to the routine named in the attribute and receives that
 * routine's return value in Result.
 */
using System.Data;
using QUARATOR.Business.Address;
using QUARATOR.Common;

namespace QUARATOR.Business.Address.Services
{
    [RServiceName("CONTACT.GetMaskedContactInfo", AutoAddErrorParam = false)]
    internal class RGetMaskedContactInfoService : RExecServiceAdapter
    {
        public RGetMaskedContactInfoService(RContactInfo contactInfo)
        {
            ContactInfo = contactInfo;
        }

        [RNonServiceProperty]
        private RContactInfo ContactInfo
        {
            get;
            set;
        }

        [RServiceProperty("p_sValue")]
        private string Value
        {
            get
            {
                // A null value is sent as an empty string.
                if (!string.IsNullOrEmpty(ContactInfo.Value))
                    return ContactInfo.Value;
                else
                    return string.Empty;
            }
        }

        [RServiceProperty("p_nTEID")]
        private decimal? nTEID
        {
            get
            {
                // A contact with no type sends null for p_nTEID.
                if (ContactInfo.ContactInfoType == null)
                    return null;
                else
                    return ContactInfo.ContactInfoType.ID;
            }
        }

        /// <summary>
        /// Bound to the routine's return value as a Varchar2 of up to 2000 characters.
        /// </summary>
        [RServiceProperty(Direction = ParameterDirection.ReturnValue,
                       OutDbType = DbParameterType.Varchar2, Size = 2000)]
        public string Result
        {
            get;
            set;
        }
    }
}
