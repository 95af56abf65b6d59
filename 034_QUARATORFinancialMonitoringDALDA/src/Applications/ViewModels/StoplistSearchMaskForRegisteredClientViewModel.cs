/*
 * Wraps a registered-client stoplist search mask: the constructor casts the mask to its concrete
 * type for the base, and the edit callback supplies the activity that the base's change-mask
 * command starts.
 */
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.FinancialMonitoring.DALDAVEL.Presentation.Converters;
using QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities;
using QUARATOR.Activity.Core;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels
{
	public class StoplistSearchMaskForRegisteredClientViewModel : StoplistSearchMaskViewModel
	{
		#region Конструкторы

		/// <summary>
		/// The explicit cast throws InvalidCastException if the mask is not the concrete
		/// registered-client type.
		/// </summary>
		public StoplistSearchMaskForRegisteredClientViewModel(QUARATOR.FinancialMonitoring.IStoplistSearchMaskForRegisteredClient mask, QUARATOR.ViewModel.Core.RBaseEditablePhaseViewModel parentViewModel)
			: base((QUARATOR.FinancialMonitoring.RStoplistSearchMaskForRegisteredClient)mask, parentViewModel)
		{
		}

		#endregion

		#region Свойства

		public QUARATOR.FinancialMonitoring.RStoplistSearchMaskForRegisteredClient MaskForRegisteredClient
		{
			get
			{
				// Because of "as", this yields null rather than throwing if Mask holds another
				// mask type.
				return this.Mask as QUARATOR.FinancialMonitoring.RStoplistSearchMaskForRegisteredClient;
			}
		}

		/// <summary>
		/// Callback для получения activity для редактирования маски поиска
		/// </summary>
		/// <returns>Activity для редактирования маски поиска</returns>
		protected override QUARATOR.Activity.Core.IActivity OnGetEditActivity()
		{
			// The base calls this only when its cached activity is missing or no longer started.
			return new StoplistSearchMaskForRegisteredClientEditActivity(this);
		}

		#endregion
	}
}
