/*
 * Passes one agreement's bank correspondent account, currency code and flag to
 * VIRTUAL_TABLES.ADD_VIRTUAL_N43. All four values are fixed when the object is constructed.
 */
using QUARATOR.Common;

namespace QUARATOR.Agree.Services
{
    /// <summary>
    /// Добавление ЭС Межбанк 43-1
    /// </summary>
    [RServiceName("VIRTUAL_TABLES.ADD_VIRTUAL_N43", AutoAddErrorParam = false)]
    internal class N43SaveVirtualService : RExecServiceAdapter
    {
        /// <summary>
        /// Only the agreement ID is required; the account may be null and so may the nullable
        /// numbers.
        /// </summary>
        public N43SaveVirtualService(decimal agrreId, string bankKorrAccount, decimal? currCode, decimal? legalExtSetting)
        {
            AGID = agrreId;
            BKAC = bankKorrAccount;
            CURC = currCode;
            // The legalExtSetting argument is sent under the parameter name FLAG.
            FLAG = legalExtSetting;
        }

        [RServiceProperty("AGID")]
        private decimal AGID
        {
            get;
            set;
        }

        [RServiceProperty("BKAC")]
        private string BKAC
        {
            get;
            set;
        }

        [RServiceProperty("CURC")]
        private decimal? CURC
        {
            get;
            set;
        }

        [RServiceProperty("FLAG")]
        private decimal? FLAG
        {
            get;
            set;
        }
    }
}
