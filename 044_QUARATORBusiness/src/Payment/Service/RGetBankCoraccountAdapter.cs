/*
 * Describes a call of the AGREE.GET_BANK_KOR service. It takes DIRT, CURC, a filial ID and a
 * dealer ID as inputs and returns a decimal through CORACCOUNT_ID into CorAccountID. Every
 * property has a public setter, so inputs can be adjusted before the call.
 */
using QUARATOR.Common;
using System.Data;
using QUARATOR.Business.Core;
using QUARATOR.Business.Money;

namespace QUARATOR.Business.Payment.Service
{
    [RServiceName("AGREE.GET_BANK_KOR", AutoAddErrorParam = false)]
    internal class RGetBankCoraccountAdapter : RExecServiceAdapter
    {
        private decimal m_FilialID;
        private decimal m_DealerID;
        private decimal m_CorAccountId;
        /// <summary>
        /// Defaults used when the caller sets nothing: DIRT is 1, and CURC is the ID of
        /// RCurrency.ResidentCurrency, read whenever an adapter is created. FilialID and DealerID
        /// stay 0 unless set.
        /// </summary>
        private decimal m_DIRT = 1;
        private decimal m_CURC = ((IBDObjectReference)RCurrency.ResidentCurrency).ID;

        public RGetBankCoraccountAdapter()
            : base()
        {

        }

        [RServicePropertyAttribute("DIRT")]
        public decimal DIRT
        {
            get { return this.m_DIRT; }
            set { this.m_DIRT = value; }
        }

        [RServicePropertyAttribute("CURC")]
        public decimal CURC
        {
            get { return this.m_CURC; }
            set { this.m_CURC = value; }
        }

        [RServicePropertyAttribute("FILIAL_ID")]
        public decimal FilialID
        {
            get { return this.m_FilialID; }
            set { this.m_FilialID = value; }
        }

        [RServicePropertyAttribute("POSREDNIK_ID")]
        public decimal DealerID
        {
            get { return this.m_DealerID; }
            set { this.m_DealerID = value; }
        }

        /// <summary>
        /// Output parameter; its database type is Money, matching the decimal property.
        /// </summary>
        [RServicePropertyAttribute("CORACCOUNT_ID", OutDbType = DbParameterType.Money, Direction = System.Data.ParameterDirection.Output)]
        public decimal CorAccountID
        {
            get { return this.m_CorAccountId; }
            set { this.m_CorAccountId = value; }
        }
    }
}
