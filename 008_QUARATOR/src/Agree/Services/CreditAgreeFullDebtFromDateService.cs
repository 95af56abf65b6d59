/*
 * Declares the inputs and the result of CREDIT.Get_Full_Debt_Sum for one credit agreement as of a
 * date. The agreement ID and the date are tagged p_nAgreeID and p_Date, and Debt is tagged as the
 * Decimal return value.
 */
using System;
using System.Data;
using QUARATOR.Business;
using QUARATOR.Common;
using QUARATOR.Business.Agree;
using QUARATOR.Business.PaymentTemplate;

namespace QUARATOR.Agree.Services
{
    /// <summary>
    /// Сервис выполняет расчет полного долга по кредитному договору и полному графику погашения
    /// </summary>
    [RServiceName("CREDIT.Get_Full_Debt_Sum", AutoAddErrorParam = false)]
    public class CreditAgreeFullDebtFromDateService: RExecServiceAdapter
    {
        #region .ctor
        public CreditAgreeFullDebtFromDateService(decimal creditAgreeID, DateTime dateDebt)
        {
            CreditAgreeID = creditAgreeID;
            DateDebt = dateDebt;
        }
        #endregion

        #region Services of data object

        #region Parameters

        [RServiceProperty("p_nAgreeID")]
        private decimal CreditAgreeID
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable in its type, but the only constructor always gives it a value.
        /// </summary>
        [RServiceProperty("p_Date")]
        private DateTime? DateDebt
        {
            get;
            set;
        }
        
        /// <summary>
        /// Nothing here assigns Debt; it is the property tagged to receive the return value.
        /// </summary>
        [RServiceProperty(Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Decimal)]
        public decimal Debt { get; set; }
                                        
        #endregion
        #endregion
    }
}
