/*
 * Service adapter that passes one nullable exchange-rate id to the service named in RServiceName,
 * as numeric input p_ExchangeRateID with AutoAddErrorParam set. The constructor and the property
 * share the one field that holds the id.
 */
using System.Data;

using QUARATOR.Common;

namespace QUARATOR.Business.Money
{
    //Проверка определения критериев
    [RServiceName("COURSE.IsExchRateHasNoCriterialDef", AutoAddErrorParam=true)]
	public class RCheckExchangeRateDocumentCriterialDefititionsAdapter : RExecServiceAdapter
	{
        private decimal? m_ExchangeRateID;

        public RCheckExchangeRateDocumentCriterialDefititionsAdapter(decimal? exchangeRateID) 
        {
            m_ExchangeRateID = exchangeRateID;        
        }

        #region Прорертис

        [RServiceProperty("p_ExchangeRateID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.NUMBER)]
        public decimal? ExchangeRateID
        {
            get { return m_ExchangeRateID; }
            set { m_ExchangeRateID = value; }
        } 

        #endregion

    }
}
