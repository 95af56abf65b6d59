/*
 * Extends AppCheckbookIssuanceActivity with its own view and two extra parameters for the member
 * whose checks are issued. OnStarting loads the client document, sets Mode to 2 and the edit mode,
 * and stores the member ID and status code on the view model. It then runs RegistersTreasureCheck
 * and, when both member parameters are set, calls the parent's OnStarting. The parent's FDID and
 * MODE parameters stay in effect, and so does its OnTerminating, which copies the client document
 * ID into FDID.
 */
using System;
using QUARATOR.View.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core;
using QUARATOR.Activity.Core;
using QUARATOR.Financial.DALDAVEL.Applications.ViewModels;
using QUARATOR.Business.Payment;
using QUARATOR.Financial.DALDAVEL.Presentation;
using QUARATOR.BankOperation;
using QUARATOR.Business.BankOperation;
using QUARATOR.ViewModel.Core;
using QUARATOR.Common;
using QUARATOR.SpecialControls.RadioButton;
using QUARATOR.XamlControls.TreeViewControl.Composer.Interfaces;
using QUARATOR.BankOperation.Interface;

namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
	internal class CheckbookIssuanceActivity : AppCheckbookIssuanceActivity
	{
		public CheckbookIssuanceActivity(IScriptState scriptState)
			: base(scriptState)

		{ }

		protected override IView OnGetView()
		{
			return new CheckbookIssuanceView();
		}


		protected override void OnStarting(IActivityParameters activityParameters)
		{
			// Unlike the parent, this checks a supplied FDID before counting operation documents.
			// With several documents and FDID set, the client document is loaded from FDID.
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
					((CheckbookIssuanceViewModel)ViewModel).ClientDoc = new RClientSourceDoc((decimal)FundamentalDocID.Value);
					((CheckbookIssuanceViewModel)ViewModel).ClientDoc.Load();
				}
				else if (ScriptState.OperationDocuments.Count > 1)
				{
					ScriptState.AddError("OPERDOC004", (ScriptState.OPID).ToString());
					Terminate();
				}
				else
				{
					ScriptState.AddError("VBS04", (ScriptState.OPID).ToString());
					Terminate();
				}
			}

			((CheckbookIssuanceViewModel)ViewModel).Mode = 2;
			// An unset MODE counts as 1 here and hides the plus button, while the parent treats it
			// as view-only.
			if (EditMode.Value == 1 || EditMode.Value == null)
			{
				((CheckbookIssuanceViewModel)ViewModel).EditMode = ViewModelEditMode.PlusButtonHide;
			}
			else if (EditMode.Value == 2)
			{
				((CheckbookIssuanceViewModel)ViewModel).EditMode = ViewModelEditMode.Edit;
			}
			else
			{
				((CheckbookIssuanceViewModel)ViewModel).EditMode = ViewModelEditMode.View;
			}

			// The member ID goes to the view model as a decimal. The status code goes to the view
			// model as a long but to RegistersTreasureCheck as a decimal.
			if (ObjectID.Value != null)
			{
				if (ObjectTypeID.Value != null)
				{
					((CheckbookIssuanceViewModel)ViewModel).MemberId = Convert.ToDecimal(ObjectID.Value);
					((CheckbookIssuanceViewModel)ViewModel).MemberStatusCode = Convert.ToInt64(ObjectTypeID.Value);

					// A false result calls Terminate. The call to base.OnStarting that follows is
					// reached on both outcomes.
					if (!((CheckbookIssuanceViewModel)ViewModel).RegistersTreasureCheck(Convert.ToDecimal(ObjectID.Value), Convert.ToDecimal(ObjectTypeID.Value)))
					{
						Terminate();
					}
					base.OnStarting(activityParameters);
				}
			}
		}

		/// <summary>
		/// Only delegates. The parent's OnTerminating copies the client document ID into FDID.
		/// </summary>
		protected override void OnTerminating()
		{
			base.OnTerminating();
		}

		/// <summary>
		/// MBID and MBST getters create an empty wrapper on first read, so the checks in OnStarting
		/// test Value rather than the wrapper.
		/// </summary>
		[ActivityParameter(AlternativeName = "MBID")]
		public NumberWrapper ObjectID
		{
			get
			{
				if (objMBID == null)
				{
					objMBID = new NumberWrapper();
				}
				return objMBID;
			}
			set
			{
				objMBID = value;
			}
		}

		[ActivityParameter(AlternativeName = "MBST")]
		public NumberWrapper ObjectTypeID
		{
			get
			{
				if (objMBST == null)
				{
					objMBST = new NumberWrapper();
				}
				return objMBST;
			}
			set
			{
				objMBST = value;
			}
		}

		private NumberWrapper objMBID;
		private NumberWrapper objMBST;
	}
}
