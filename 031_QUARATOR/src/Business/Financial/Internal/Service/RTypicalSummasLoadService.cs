/*
 * Reads the named sums of one typical operation through a data reader, passing the identifier
 * given to the constructor as p_nIDTP; the value cannot change after construction.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.Financial.Internal.Service
{
	[RReadCollection("FINANCIALSHEMA.GetTypicalSummas", Method = RReadMethod.DataReader)]
	internal class RTypicalSummasLoadService : RCollectionServiceAdapter
	{
		private decimal m_IDTP;
		public RTypicalSummasLoadService(decimal nIDTP)
		{
			m_IDTP = nIDTP;
		}

		[RServiceProperty("p_nIDTP")]
		public decimal IDTP
		{
			get { return m_IDTP; }
		}

	} //RTypicalSummasLoadService
}//QUARATOR.Business.Financial.Internal.Service
