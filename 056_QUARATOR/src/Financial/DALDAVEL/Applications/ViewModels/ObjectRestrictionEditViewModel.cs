/*
 * View model for the restriction edit dialog. It exposes the restriction, the read-only flag and
 * the move value as change-notifying properties. On OK it validates the restriction first: with no
 * errors it sets an Ok result and continues the base OK handling, otherwise it shows the errors
 * and stops.
 */
using System;
using QUARATOR.Activity.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
	public class ObjectRestrictionEditViewModel : RBaseEditableViewModel
	{
		private RObjectRestriction restriction;
		private Boolean isReadOnly;
		private RRestrictUsedFor restrictionUsedFor;
		public ObjectRestrictionEditViewModel(IActivity activity, RObjectRestriction Restriction, Boolean IsReadOnly, RRestrictUsedFor RestrictionUsedFor) : base(activity)
		{
			// These assignments go through the properties rather than the fields, so change
			// notifications are raised during construction too.
			this.Restriction = Restriction;
			this.IsReadOnly = IsReadOnly;
			this.RestrictionUsedFor = RestrictionUsedFor;
		}

		public RObjectRestriction Restriction
		{
			get { return this.restriction; }
			set
			{
				this.restriction = value;
				this.RaisePropertyChanged(() => Restriction);
			}
		}

		public Boolean IsReadOnly
		{
			get { return this.isReadOnly; }
			set
			{
				this.isReadOnly = value;
				this.RaisePropertyChanged(() => IsReadOnly);
			}
		}

        /// <summary>
        /// Указывает для какого хода применяются ограничения
        /// </summary>
		public RRestrictUsedFor RestrictionUsedFor
        {
		    get { return this.restrictionUsedFor; }
		    set
		    {
                this.restrictionUsedFor = value;
                this.RaisePropertyChanged(() => RestrictionUsedFor);
		    }
		}
		/// <summary>
		/// Действие при нажатии на кнопку OK.
		/// </summary>
		protected override void OnOkCommand()
		{
			//Создали результат ожидаемый вызывающей активностью.
			IErrorCollection errors = Restriction.Validate();
			// Restriction must be non-null here. Only a restriction with zero validation errors
			// produces a result, and that result is set before the base OK handling runs.
			if (errors.Count == 0)
			{
				IActivityResult result = new RActivityResult(ActivityResultStatus.Ok);
				SetResult(result);
				base.OnOkCommand();
			}
			else
			{
				// When there are errors, no result is set and the base OK step is skipped.
				ShowErrors(errors);
			}
		}
	}
}
