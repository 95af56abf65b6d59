/*
 * Parameter object for the TREASUREREG.DEFSUMNOMINAL service: it carries a document ID plus two
 * settings, MAXNOMINAL and METOD, each sent as an integer input.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.Financial
{
    /// <summary>
    /// Обработка массового заполнения
    /// </summary>
    [RServiceName("TREASUREREG.DEFSUMNOMINAL", AutoAddErrorParam = false)]
    public class RDefSumNominal : RExecServiceAdapter
    {
        /// <summary>
        /// Short form: MaxNominal stays null, meaning no limit is sent, and Metod is 0, the mode
        /// the note on Metod labels as "fully".
        /// </summary>
        public RDefSumNominal(decimal fdid)
        {
            FDID = fdid;
            MaxNominal = null;
            Metod = 0;
        }
        /// <summary>
        /// Full form for callers that choose both the nominal limit and the method. Metod is passed
        /// through unchecked, so only 0 and 1 match the values documented on the property.
        /// </summary>
        public RDefSumNominal(decimal fdid, decimal maxNominal, decimal metod)
        {
            FDID = fdid;
            MaxNominal = maxNominal;
            Metod = metod;
        }
        /// <summary>
        /// ID  документа
        /// </summary>
        [RServiceProperty("PFDID", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.orInteger)]
        public decimal FDID
        {
            get;
            set;
        }

        /// <summary>
        /// Максимально нужный номинал
        /// </summary>
        [RServiceProperty("MAXNOMINAL", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.orInteger)]
        public decimal? MaxNominal
        {
            get;
            set;
        }
        /// <summary>
        /// 0-полностью 1-счетом
        /// </summary>
        [RServiceProperty("METOD", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.orInteger)]
        public decimal Metod
        {
            get;
            set;
        }
    }
}
