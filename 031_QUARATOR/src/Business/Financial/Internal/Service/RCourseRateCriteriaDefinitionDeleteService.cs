using QUARATOR.Common;
using QUARATOR.Core.Metadata.Reflection;

namespace QUARATOR.Business.Financial.Internal.Service
{
	/// <summary>
	/// Сервис удаления определений критериев выбора курса в операциях конвертации
	/// </summary>
	[RServiceName("FINANCIALSHEMA.CourseRateCritDefinit_Delete")]
	internal class RCourseRateCriteriaDefinitionDeleteService : RExecServiceAdapter
	{
		#region Свойства

		[RServiceProperty("p_nTypicalDocumentID")]
		public decimal TypicalDocumentID
		{
			get;
			set;
		}

		/// <summary>
		/// Together with the scheme ID, this is the key that deletion uses.
		/// </summary>
		[RServiceProperty("p_nCourseGroupID")]
		public decimal CourseRateGroupID
		{
			get;
			set;
		}
		#endregion //Свойства
	}

	/// <summary>
	/// Сервис сохранения определений критериев выбора курса в операциях конвертации
	/// </summary>
	[RServiceName("FINANCIALSHEMA.CourseRateCritDefinit_Insert")]
	internal class RCourseRateCriteriaDefinitionInsertService : RCourseRateCriteriaDefinitionDeleteService
	{
		/// <summary>
		/// Insert inherits the key parameters and adds the criterion text.
		/// </summary>
		[RServiceProperty("p_sCriteria")]
		public string Criteria
		{
			get;
			set;
		}

	}
}
