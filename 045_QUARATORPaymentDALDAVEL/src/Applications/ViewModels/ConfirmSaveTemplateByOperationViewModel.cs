/*
 * A confirmation dialog view model. The constructor stores a client object and an agreement object
 * and preselects the client option. OK and Close each end the activity by setting a result before
 * the base command runs.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.UI.Core;
using QUARATOR.ViewModel;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
	public class ConfirmSaveTemplateByOperationViewModel : RBaseEditableViewModel
	{
		public ConfirmSaveTemplateByOperationViewModel(IActivity activity, RObject client, RObject agree)
			: base(activity)
		{
			this.Client = client;
			this.Agree = agree;
			// The client option starts selected, so pressing OK without changing anything returns
			// true.
			this.IsClient = true;
		}

		private RObject client = null;
		public RObject Client
		{
			get { return this.client; }
			set
			{
				this.client = value;
				RaisePropertyChanged(() => this.Client);
			}
		}

		private RObject agree = null;
		public RObject Agree
		{
			get { return this.agree; }
			set
			{
				this.agree = value;
				RaisePropertyChanged(() => this.Agree);
			}
		}

		private bool isClient = false;
		public bool IsClient
		{
			get { return this.isClient; }
			set
			{
				this.isClient = value;
				RaisePropertyChanged(() => this.IsClient);
			}
		}

		/// <summary>
		/// The OK result carries IsClient as its value, and Cancel carries null, so callers must
		/// check the status before reading the value as a bool.
		/// </summary>
		protected override void OnOkCommand()
		{
			base.SetResult(new RActivityResult(ActivityResultStatus.Ok, this.IsClient));
			base.OnOkCommand();
		}

		protected override void OnCloseCommand()
		{
			// Closing reports Cancel with no value, whatever the current selection is.
			base.SetResult(new RActivityResult(ActivityResultStatus.Cancel, null));
			base.OnCloseCommand();
		}
	}
}
