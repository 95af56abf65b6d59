using System;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.ViewModel.Application;

namespace QUARATOR.Core.Metadata.Internal.Service
{
		/// <summary>
		/// Получение следующего кода реквизита. (для реквизитов правил проверки).
		/// </summary>
		[RServiceNameAttribute("TYPE_MANAGER.Attribute_GetNextID", AutoAddErrorParam = false)]
		internal class RValidationRule_GetNextIDService : RGetNextAttributeIDService
		{
				/// <summary>
				/// Standard flag is passed through unchanged to the base attribute ID service; this
				/// class only binds the service name.
				/// </summary>
				public RValidationRule_GetNextIDService(Boolean standard)
						: base(standard) { }
		}
}
