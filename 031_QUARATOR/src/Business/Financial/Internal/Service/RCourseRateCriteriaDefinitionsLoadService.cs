using QUARATOR.Common;
using QUARATOR.Core.Metadata.Reflection;

namespace QUARATOR.Business.Financial.Internal.Service
{
	/// <summary>
	/// Сервис загрузки определений критериев выбора курса в операциях конвертации
	/// </summary>
	[RReadCollection("FINANCIALSHEMA.GetCourseRateCritDefinition")]
	internal class RCourseRateCriteriaDefinitionsLoadService : RCollectionServiceAdapter
	{
		private decimal m_IDTP;

		public RCourseRateCriteriaDefinitionsLoadService(decimal nIDTP)
		{
			m_IDTP = nIDTP;
		}

		[RServiceProperty("p_nIDTP")]
		public decimal IDTP
		{
			get
			{
				return m_IDTP;
			}
		}
	}
}
