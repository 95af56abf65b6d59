using QUARATOR.Common;

namespace QUARATOR.Business.Financial.Internal.Service
{
    /// <summary>
    /// Загрузка коллекции типовых шаблонов по валютному изменению
    /// </summary>
	[RReadCollection("FINANCIALSHEMA.GetCurrencyReestrTemplates", Method = RReadMethod.OpenCursor)]
    internal class RCurrencyReestrTemplatesLoadService : RCollectionServiceAdapter
    {
        /// <summary>
        /// Parent operation ID, passed as p_nIDTP to the procedure, which returns its templates
        /// through a cursor.
        /// </summary>
        private decimal m_IDTP;

        /// <summary>
        /// Константруктор
        /// </summary>
        /// <param name="nIDTP">ID финансового докумета</param>
        public RCurrencyReestrTemplatesLoadService(decimal nIDTP)
        {
            // The ID is fixed at construction and has no setter, so one service instance loads one
            // operation's templates.
            m_IDTP = nIDTP;
        }

        /// <summary>
        /// ID операции
        /// </summary>
        [RServiceProperty("p_nIDTP")]
        public decimal IDTP 
        {
            get { return m_IDTP; }
        }
    }
}
