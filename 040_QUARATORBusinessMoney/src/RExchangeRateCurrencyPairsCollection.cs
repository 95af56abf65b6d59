/*
 * Collection of currency pairs for one exchange rate, read by the service named in RReadCollection
 * with the id sent as numeric input p_nRTYP. XmlRoot sets the name of the serialized element.
 */
using System.Data;
using System.Xml.Serialization;

using QUARATOR.Common;
using QUARATOR.Core.Metadata.ViewModel;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.EntityModel;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Money
{
    [RReadCollection("COURSE.GetExchRCurrencyPairs", ThisOnly = true)]
	[XmlRoot(ElementName = "RExchangeRateCurrencyPair")]
	public class RExchangeRateCurrencyPairsCollection : RBaseObjectCollection<RExchangeRateCurrencyPair>
    {
        private decimal m_IdExchangeRate;

        /// <summary>
        /// The parameterless constructor, which XmlSerializer needs, leaves the id at 0.
        /// </summary>
        public RExchangeRateCurrencyPairsCollection() { }
        public RExchangeRateCurrencyPairsCollection(decimal id)
        {
            m_IdExchangeRate = id; 
        }

        [RServiceProperty("p_nRTYP", Direction = ParameterDirection.Input, OutDbType = DbParameterType.NUMBER)]
        [XmlIgnore]
        public decimal IdExchangeRate
        {
            get { return m_IdExchangeRate; }
            set { m_IdExchangeRate = value; }
        }

    }
}
