/*
 * RGetBudgetPayerID calls GISPayment_GetEIP for either a natural or a legal client and reads the
 * string output p_sEIP into PayerID. The constructor that is used decides which client is stored
 * and the payer type sent.
 */
using System;

using QUARATOR.Common;
using System.Data;
using QUARATOR.Business.Core;
using QUARATOR.Business.Client;
using QUARATOR.Business.Legal;
using QUARATOR.Core;

namespace QUARATOR.Business.Payment
{
    [RServiceName("REMITTANCE.GISPayment_GetEIP", AutoAddErrorParam = false)]
    class RGetBudgetPayerID : RExecServiceAdapter
    {
        private string payerID;
        RGetBudgetPayerIDMetods metod;
        INatural client = null;
        ILegal legal = null;
        /// <summary>
        /// Set by the constructor; it decides whether the natural client or the legal client
        /// supplies the ID.
        /// </summary>
        RObjectStandardTypes payerType;

        #region Constructors
        internal RGetBudgetPayerID(INatural client, RGetBudgetPayerIDMetods metod)
        {
            this.metod = metod;
            this.client = client;
            this.payerType = RObjectStandardTypes.NaturalClient;
        }

        internal RGetBudgetPayerID(ILegal legal, RGetBudgetPayerIDMetods metod)
        {
            this.metod = metod;
            this.legal = legal;
            this.payerType = RObjectStandardTypes.LegalClient;
        }
        #endregion

        #region Bs Properties
        [RServiceProperty("p_nPersonEIPRule")]
        private decimal RuleType
        {
            // The chosen method is sent as its enum number.
            get { return (int)this.metod; }
        }
        [RServiceProperty("p_nPayerID")]
        private decimal ClientID
        {
            get 
            {
                // Only the field matching payerType is read; the other stays null.
                if (this.payerType == RObjectStandardTypes.NaturalClient)
                {
                    return client.ID;
                }
                else
                {
                    return legal.ID;
                }
            }
        }
        [RServiceProperty("p_nPayerTypeID")]
        private decimal ClientType
        {
            // The payer type enum is cast to Int64, then widened to decimal.
            get { return (Int64)this.payerType; }
        }
        /// <summary>
        /// An output of up to 100 characters is written back through the setter; it stays null
        /// before the call.
        /// </summary>
        [RServiceProperty("p_sEIP", OutDbType = DbParameterType.Varchar2, Size = 100, Direction = System.Data.ParameterDirection.Output)]
        public string PayerID
        {
            get { return this.payerID; }
            set { this.payerID = value; }
        }
        

        #endregion

    }
}
