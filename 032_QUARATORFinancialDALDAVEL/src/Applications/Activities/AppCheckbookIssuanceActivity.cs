/*
 * Sets up the view and view model for checkbook issuance and, when the activity ends, passes the
 * client document ID back out. OnStarting fills the CheckbookIssuanceViewModel before it calls
 * base.OnStarting. It sets Mode to 1, picks an edit mode from the MODE parameter, and loads a
 * client document, either from the single operation document or from the FDID parameter.
 * OnTerminating writes that document's ID into FundamentalDocID. CheckbookIssuanceActivity derives
 * from this class and reuses both parameters.
 */
using System;
using QUARATOR.Common;
using QUARATOR.Activity.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Financial.DALDAVEL.Applications.ViewModels;
using QUARATOR.Financial.DALDAVEL.Presentation;
using QUARATOR.Core;
using QUARATOR.BankOperation;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Payment;

namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
	internal class AppCheckbookIssuanceActivity : RBasePhaseActivity
	{
		public AppCheckbookIssuanceActivity(IScriptState scriptState)
			: base(scriptState)

		{ }
		protected override IView OnGetView()
		{
			return new CheckbookIssuanceAppView();
		}
		protected override IViewModel OnGetViewModel()
		{
			return new CheckbookIssuanceViewModel(this);
		}

		protected override void OnStarting(IActivityParameters activityParameters)
		{
			((CheckbookIssuanceViewModel)ViewModel).Mode = 1;
			// More than one operation document is an error: it is recorded with the operation ID
			// and Terminate is called.
			if (ScriptState.OperationDocuments.Count > 1)
			{
				ScriptState.AddError("OPERDOC004", (ScriptState.OPID).ToString());
				Terminate();
			}

			// MODE 1 hides the plus button and sets the application date to today, and 2 allows
			// editing. Any other value, an unset one included, falls to view-only, because a null
			// Value compares unequal to both 1 and 2.
			if (EditMode.Value == 1 && EditMode.Value != null)
			{
				((CheckbookIssuanceViewModel)ViewModel).EditMode = ViewModelEditMode.PlusButtonHide;
				((CheckbookIssuanceViewModel)ViewModel).AppDate = DateTime.Today;
			}
			else if (EditMode.Value == 2 && EditMode.Value != null)
			{
				((CheckbookIssuanceViewModel)ViewModel).EditMode = ViewModelEditMode.Edit;
			}
			else
			{
				((CheckbookIssuanceViewModel)ViewModel).EditMode = ViewModelEditMode.View;
			}
			// With exactly one operation document, the client document comes from that document's
			// PrimaryObjectID and FDID is not read. With none, FDID must be set.
			if (ScriptState.OperationDocuments.Count == 1)
			{
				((CheckbookIssuanceViewModel)ViewModel).OperationDocument = (ROperationDocument)ScriptState.OperationDocuments[0];
				((CheckbookIssuanceViewModel)ViewModel).ClientDoc = new RClientSourceDoc(((IDraftOperationDocument)ScriptState.OperationDocuments[0]).PrimaryObjectID);
				((CheckbookIssuanceViewModel)ViewModel).ClientDoc.Load();
			}
			else
			{
				if (FundamentalDocID.Value != null)
				{
					((CheckbookIssuanceViewModel)ViewModel).ClientDoc = new RClientSourceDoc(FundamentalDocID.Value.Value);
					((CheckbookIssuanceViewModel)ViewModel).ClientDoc.Load();
				}
				else
				{
					ScriptState.AddError("VBS04", (ScriptState.OPID).ToString());
					Terminate();
				}
			}
			base.OnStarting(activityParameters);
		}

		protected override void OnTerminating()
		{
			// The ID is copied only when a client document was created. Otherwise FDID keeps
			// whatever value it came in with.
			if (((CheckbookIssuanceViewModel)ViewModel).ClientDoc != null)
			{
				FundamentalDocID.Value = ((CheckbookIssuanceViewModel)ViewModel).ClientDoc.ID;
			}
			base.OnTerminating();
		}

		/// <summary>
		/// Both getters create an empty wrapper on first read, so FundamentalDocID and EditMode are
		/// never null here, although their Value can be.
		/// </summary>
		[ActivityParameter(AlternativeName = "FDID")]
		public NumberWrapper FundamentalDocID
		{
			get
			{
				if (objFDID == null)
				{
					objFDID = new NumberWrapper();
				}
				return objFDID;
			}
			set
			{
				objFDID = value;
			}
		}

		[ActivityParameter(AlternativeName = "MODE")]
		public NumberWrapper EditMode
		{
			get
			{
				if (nEditMode == null)
				{
					nEditMode = new NumberWrapper();
				}
				return nEditMode;
			}
			set
			{
				nEditMode = value;
			}
		}

		private NumberWrapper objFDID;
		private NumberWrapper nEditMode;
	}
}
