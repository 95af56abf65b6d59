using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Core.Metadata;
using QUARATOR.ViewModel.Application;

namespace QUARATOR.Core.Metadata.ValidationRule
{
		/// <summary>
		/// Нет требуемого экземпляра правил проверки реквизита.
		/// </summary>
		public class ValidationRuleNotFoundException : RGeneralException
		{
				/// <param name="p_nAttributeID">Код реквизита</param>
				public ValidationRuleNotFoundException(long p_nAttributeID)
						: base("SM101", p_nAttributeID.ToString()) { }
		}
}
