/*
 * Calls AC.FIND_BACC_PERIOD as a function, passing an account string and an optional date range.
 * Its return value, up to 9 characters, is exposed in Result.
 */
using System;
using QUARATOR.Common;

namespace QUARATOR.Agree.Services
{
    [RServiceName("AC.FIND_BACC_PERIOD", AutoAddErrorParam = false)]
    public class FindBaccPeriod : RExecServiceAdapter
    {
        public FindBaccPeriod(string sBACC, DateTime? dBeginDate, DateTime? dEndDate)
        {
            BACC = sBACC;
            BeginDate = dBeginDate;
            EndDate = dEndDate;
        }

        private string bacc;

        /// <summary>
        /// Result is filled from the return value, so it stays null until the call has run.
        /// </summary>
        [RServiceProperty(Direction = System.Data.ParameterDirection.ReturnValue, OutDbType = DbParameterType.String, Size = 9)]
        public string Result { get; set; }

        /// <summary>
        /// The account input is declared as a string of size 9, the same size as the result.
        /// </summary>
        [RServiceProperty("sP_BACC", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.String, Size = 9)]
        private string BACC
        {
            get { return bacc; }
            set
            {
                bacc = value;
            }
        }

        [RServiceProperty("dP_DATE1")]
        private DateTime? BeginDate { get; set; }

        [RServiceProperty("dP_DATE2")]
        private DateTime? EndDate { get; set; }
            
    }
}
