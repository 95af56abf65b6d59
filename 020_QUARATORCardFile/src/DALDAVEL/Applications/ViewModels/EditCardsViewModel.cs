/*
 * Edits a set of card source documents, both the currently selected one and several at once
 * through group mode. The per-document properties read and write
 * SelectedDocument.ExtendedCardSourceDoc and call FixChangeProperty after each write. The Multi*
 * properties hold shared values, and GroupModeOkSingle copies them into each document that
 * MultiOnlineParametersFlag and the IsChecked flags select. OnStarting records each document's
 * loaded design in designsOnLoad, and the CardDesigns getter uses that record to keep the design
 * in the list. SaveDocuments writes everything in one transaction and may retry once without
 * validation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using QUARATOR.Activity.Core;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Card;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.Money;
using QUARATOR.Card.Model.Implementation;
using QUARATOR.CardFile.DALDAVEL.Applications.Activities;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.Card.Embossing;
using QUARATOR.Card.Model.Implementation.Embossing;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Xps.Packaging;
using QUARATOR.Card.Model.Implementation.Financial;
using QUARATOR.Business.Card.Result.DataFace;

namespace QUARATOR.CardFile.DALDAVEL.Applications.ViewModels
{
	public class EditCardsViewModel : CardGroupMultiEditOperationViewModel
	{
		/// <summary>
		/// Holds the activity cast with as, so it is null for any activity that is not an
		/// EditCardsActivity; OnStarting dereferences it.
		/// </summary>
		EditCardsActivity activity;

		public EditCardsViewModel(IActivity activity)
			: base(activity)
		{
			this.activity = activity as EditCardsActivity;
		}

		/// <summary>
		/// The getter returns null when no document is selected, but the setter needs a selected
		/// document.
		/// </summary>
		public DateTime? DateOfExpiry
		{
			get { return SelectedDocument == null ? (DateTime?)null : SelectedDocument.ExtendedCardSourceDoc.DateOfExpiry; }
			set
			{
				if (value != null)
				{
					DateTime v = (DateTime)value;
					// Moves the date to the last day of its month, so any day in April becomes
					// April 30, and February becomes the 28th or, in a leap year, the 29th.
					SelectedDocument.ExtendedCardSourceDoc.DateOfExpiry = new DateTime(v.Year, v.Month, DateTime.DaysInMonth(v.Year, v.Month)); ;
				}
				else SelectedDocument.ExtendedCardSourceDoc.DateOfExpiry = null;
				RaisePropertyChanged(() => DateOfExpiry);
				FixChangeProperty();
			}
		}
		public DateTime? StartingDate
		{
			get { return SelectedDocument == null ? (DateTime?)null : SelectedDocument.ExtendedCardSourceDoc.StartingDate; }
			set
			{
				if (value != null)
				{
					DateTime v = (DateTime)value;
					// Moves the date to the first day of its month, so any day in a month becomes
					// day 1.
					SelectedDocument.ExtendedCardSourceDoc.StartingDate = new DateTime(v.Year, v.Month, 1);
				}
				else SelectedDocument.ExtendedCardSourceDoc.StartingDate = null;
				RaisePropertyChanged(() => StartingDate);
				FixChangeProperty();
			}
		}
		public string EmbossingClientName
		{
			// Returns an empty string rather than null when nothing is selected.
			get { return SelectedDocument == null ? string.Empty : SelectedDocument.ExtendedCardSourceDoc.EmbossingClientName; }
			set
			{
				SelectedDocument.ExtendedCardSourceDoc.EmbossingClientName = value;
				RaisePropertyChanged(() => EmbossingClientName);
				FixChangeProperty();
			}
		}
		public INatural CardOwner
		{
			// Null both when nothing is selected and when the card's client is not an INatural;
			// OnSelectedDocument raises the refresh for it.
			get { return SelectedDocument == null ? null : SelectedDocument.Card.Client as INatural; }
		}
		private bool isSelectedMainTab;
		public bool IsSelectedMainTab
		{
			get { return isSelectedMainTab; }
			set
			{
				isSelectedMainTab = value;
				RaisePropertyChanged(() => IsSelectedMainTab);
				// Only switching to the main tab calls FixChangeProperty; leaving it does not.
				if (isSelectedMainTab)
					FixChangeProperty();
			}
		}
		public RCardOnlineParameters OnlineParameters
		{
			// Has no null check, so it needs a selected document, as does IdentText.
			get { return SelectedDocument.ExtendedCardSourceDoc.OnlineParameters; }
		}

		RCardValidationErrorCollection onlineParametersValidationErrors;
		public RCardValidationErrorCollection OnlineParametersValidationErrors
		{
			get { return onlineParametersValidationErrors; }
			// Replacing the error collection also calls FixChangeProperty, like the per-document
			// edits.
			set { onlineParametersValidationErrors = value; RaisePropertyChanged(() => OnlineParametersValidationErrors); FixChangeProperty(); }
		}

		public ICardIdentText IdentText
		{
			get { return SelectedDocument.ExtendedCardSourceDoc.CardIdentText; }
		}

		/// <summary>
		/// Hides the base property; setting a design also ticks IsCheckedMultiCardDesign, so
		/// GroupModeOkSingle then applies it.
		/// </summary>
		public new RCardDising MultiCardDesign
		{
			get { return base.MultiCardDesign; }
			set
			{
				base.MultiCardDesign = value;
				IsCheckedMultiCardDesign = true;
			}
		}

		private bool multiDistributionDepartmentEnabled;
		public bool MultiDistributionDepartmentEnabled
		{
			get { return multiDistributionDepartmentEnabled; }
			set
			{
				multiDistributionDepartmentEnabled = value;
				RaisePropertyChanged(() => MultiDistributionDepartmentEnabled);
				// Group mode display follows this flag.
				IsShowGroupMode = multiDistributionDepartmentEnabled;
			}
		}

		RCardOnlineParameters multiOnlineParameters;
		RCardOnlineParametersEnableFlags multiOnlineParametersFlag;
		ICardIdentText multiIdentText;
		/// <summary>
		/// Maps a document ID to the non-empty design that document had when OnStarting ran.
		/// </summary>
		Dictionary<decimal, RCardDising> designsOnLoad = new Dictionary<decimal, RCardDising>();

		public new RCardDisingCollection CardDesigns
		{
			get
			{
				// Makes sure the empty design with ID 0 is in the list, inserted at the front.
				if (base.CardDesigns.getDisgn(0) == null)
					base.CardDesigns.Insert(0, RCardDesignCollectionPull.EmptyCardDesign);

				RCardDising selectedDocDesign;
				// Re-inserts the selected document's loaded design when the base list lacks it, so
				// it stays selectable; this dereferences SelectedDocument.
				if (designsOnLoad.TryGetValue(SelectedDocument.ID, out selectedDocDesign) && base.CardDesigns.getDisgn(selectedDocDesign.ID) == null)
					base.CardDesigns.Insert(0, selectedDocDesign);

				return base.CardDesigns;
			}
		}

		public RCardOnlineParameters MultiOnlineParameters
		{
			get
			{
				// Built once on first read and kept for the rest of this view model's life.
				if (multiOnlineParameters == null)
				{
					RCardLimitActivityCollection lac = new RCardLimitActivityCollection();

					// Adds one new, emptied limit activity for each of the variants cast from 0
					// and 1.
					for (int i = 0; i < 2; i++)
					{
						RCardLimitActivity item = new RCardLimitActivity();
						item.New = true;
						item.ActivityVariant = (LimitActivityVariants)i;
						item.SetEmpty();
						lac.Add(item);
					}

					multiOnlineParameters = new RCardOnlineParameters(
						byte.MaxValue, 1, RCurrency.ResidentCurrency, 
						0, 0, 15, 1911, 
						new List<ICardLimitActivityBase>(lac.ToArray())
					);
				}

				return multiOnlineParameters;
			}
		}
		public ICardIdentText MultiIdentText
		{
			get
			{
				// Created on first read with all three texts empty.
				if (multiIdentText == null)
					multiIdentText = new RCardIdentText(string.Empty, string.Empty, string.Empty);

				return multiIdentText;
			}
		}
		/// <summary>
		/// Each set bit selects one part of the online parameters or ident texts that
		/// GroupModeOkSingle copies; CanGroupModeOk treats any set bit as something to apply.
		/// </summary>
		public RCardOnlineParametersEnableFlags MultiOnlineParametersFlag
		{
			get { return multiOnlineParametersFlag; }
			set { multiOnlineParametersFlag = value; RaisePropertyChanged(() => MultiOnlineParametersFlag); }
		}

		bool designIsReadOnly;
		public bool DesignIsReadOnly
		{
			get { return designIsReadOnly; }
			set
			{
				designIsReadOnly = value;
				RaisePropertyChanged(() => DesignIsReadOnly);
			}
		}

		/// <summary>
		/// Applies the group values to one document: it stores doc in the selectedDocument field,
		/// copies each ticked or flagged value into doc's extended source, and then validates doc.
		/// </summary>
		protected override void GroupModeOkSingle(RBaseCardSourceDoc doc)
		{
			this.selectedDocument = doc;

			if (this.IsCheckedMultiCardDesign)
				doc.ExtendedCardSourceDoc.CardDesign = CardDesigns.getDisgn((Int32)MultiCardDesign.ID) as RCardDising;
			if (IsCheckedMultiCompanyEmbossingName)
				doc.ExtendedCardSourceDoc.EmbossingCompanyName = MultiCompanyEmbossingName;
			if (IsCheckedMultiDistributionDepartment)
				doc.ExtendedCardSourceDoc.DistributionDepartment = MultiDistributionDepartment;

			// Each test keeps a field only if its bit is set; with just OH and TO set, only
			// WorkingArea and OperationType change.
			if ((MultiOnlineParametersFlag & RCardOnlineParametersEnableFlags.OH) == RCardOnlineParametersEnableFlags.OH)
				doc.ExtendedCardSourceDoc.OnlineParameters.WorkingArea = MultiOnlineParameters.WorkingArea;

			if ((MultiOnlineParametersFlag & RCardOnlineParametersEnableFlags.TO) == RCardOnlineParametersEnableFlags.TO)
				doc.ExtendedCardSourceDoc.OnlineParameters.OperationType = MultiOnlineParameters.OperationType;

			if ((MultiOnlineParametersFlag & RCardOnlineParametersEnableFlags.SO) == RCardOnlineParametersEnableFlags.SO)
				doc.ExtendedCardSourceDoc.OnlineParameters.MethodOfService = MultiOnlineParameters.MethodOfService;

			if ((MultiOnlineParametersFlag & RCardOnlineParametersEnableFlags.KO) == RCardOnlineParametersEnableFlags.KO)
				doc.ExtendedCardSourceDoc.OnlineParameters.ConversionType = MultiOnlineParameters.ConversionType;

			// Copies the region restrictions into the document's existing collection instead of
			// replacing that collection.
			if ((MultiOnlineParametersFlag & RCardOnlineParametersEnableFlags.RO) == RCardOnlineParametersEnableFlags.RO)
				((RCardRegionRestrictionsCollection)MultiOnlineParameters.RegionRestrictionsCollection)
					.CopyTo(doc.ExtendedCardSourceDoc.OnlineParameters.RegionRestrictionsCollection as RCardRegionRestrictionsCollection);

			if ((MultiOnlineParametersFlag & RCardOnlineParametersEnableFlags.UO) == RCardOnlineParametersEnableFlags.UO)
				doc.ExtendedCardSourceDoc.OnlineParameters.CardRestrictionCondition = MultiOnlineParameters.CardRestrictionCondition;

			if ((MultiOnlineParametersFlag & RCardOnlineParametersEnableFlags.PIN) == RCardOnlineParametersEnableFlags.PIN)
				doc.ExtendedCardSourceDoc.OnlineParameters.BanForNonPINOperation = MultiOnlineParameters.BanForNonPINOperation;

			if ((MultiOnlineParametersFlag & RCardOnlineParametersEnableFlags.IR) == RCardOnlineParametersEnableFlags.IR)
				doc.ExtendedCardSourceDoc.OnlineParameters.BanForInstantReplenishment = MultiOnlineParameters.BanForInstantReplenishment;

			if ((MultiOnlineParametersFlag & RCardOnlineParametersEnableFlags.COTB) == RCardOnlineParametersEnableFlags.COTB)
				doc.ExtendedCardSourceDoc.OnlineParameters.OTBCode = MultiOnlineParameters.OTBCode;

			if ((MultiOnlineParametersFlag & RCardOnlineParametersEnableFlags.OVDL) == RCardOnlineParametersEnableFlags.OVDL)
				doc.ExtendedCardSourceDoc.OnlineParameters.OverdraftLimit.Amount = MultiOnlineParameters.OverdraftLimit.Amount;

			if ((MultiOnlineParametersFlag & RCardOnlineParametersEnableFlags.RSVB) == RCardOnlineParametersEnableFlags.RSVB)
				doc.ExtendedCardSourceDoc.OnlineParameters.ReserveBallance = MultiOnlineParameters.ReserveBallance;

			if ((MultiOnlineParametersFlag & RCardOnlineParametersEnableFlags.OVDLCondition) == RCardOnlineParametersEnableFlags.OVDLCondition)
				doc.ExtendedCardSourceDoc.OnlineParameters.OverdraftLimitCheckEvent = MultiOnlineParameters.OverdraftLimitCheckEvent;

			// Pairs each group limit activity with the document's activity of the same
			// ActivityVariant; a variant the document lacks is skipped.
			if ((MultiOnlineParametersFlag & RCardOnlineParametersEnableFlags.LA) == RCardOnlineParametersEnableFlags.LA)
				foreach (RCardLimitActivityBase clab in MultiOnlineParameters.LimitActivities)
				{
					RCardLimitActivityBase souceclab = doc.ExtendedCardSourceDoc.OnlineParameters.LimitActivities
						.Where(v => v.ActivityVariant == clab.ActivityVariant)
						.FirstOrDefault() as RCardLimitActivityBase;
					if (souceclab != null)
						clab.CopyTo(souceclab);
				}

			if ((MultiOnlineParametersFlag & RCardOnlineParametersEnableFlags.IDENT) == RCardOnlineParametersEnableFlags.IDENT)
			{
				// The cast assumes the document's ident text is an RCardIdentText.
				RCardIdentText cit = doc.ExtendedCardSourceDoc.CardIdentText as RCardIdentText;
				cit.IdentText1 = MultiIdentText.IdentText1;
				cit.IdentText2 = MultiIdentText.IdentText2;
				cit.IdentText3 = MultiIdentText.IdentText3;
			}

			RaisePropertyChanged(() => OnlineParameters);
			// Invoke blocks until the dispatcher has run Validate and FixChangeProperty for this
			// document.
			System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
			{
				doc.Validate();
				FixChangeProperty(doc);
			}));
		}

		public override bool CanGroupModeOk()
		{
			// Allows OK when the base finds something to apply or any online-parameter flag is
			// set.
			return base.CanGroupModeOk() ||
				MultiOnlineParametersFlag != default(RCardOnlineParametersEnableFlags);
		}

		protected override void OnStarting()
		{
			// A null DesignIsReadOnly from the activity counts as false.
			DesignIsReadOnly = activity.DesignIsReadOnly.IsNull ? false : activity.DesignIsReadOnly.Value.Value;

			foreach (var i in Documents)
			{
				if(i.ExtendedCardSourceDoc.CardDesign == null)
					i.ExtendedCardSourceDoc.CardDesign = RCardDesignCollectionPull.EmptyCardDesign as RCardDising;
				if (i.ExtendedCardSourceDoc.CardDesign != RCardDesignCollectionPull.EmptyCardDesign)
					designsOnLoad.Add(i.ID, i.ExtendedCardSourceDoc.CardDesign);
			}
		}

		protected override bool SaveDocuments()
		{
			bool result = false;
			using (IRSaveProvider sp = REnvironment.Current.SaveProviderPool.GetProvider())
			{
				try
				{
					// The first pass runs the operation with ValidateWithWarning.
					sp.BeginTransaction(ScriptState);
					Documents.Save(sp);

					foreach (var i in Documents)
						i.Card.SaveDynamicProperties(sp);

					Documents.ExecuteOperation(
						sp // IRSaveProvider sp
						, ScriptState // RVariableCollection parameters
						, RNeedValidCardForTreeModes.ValidateWithWarning // RNeedValidCardForTreeModes needValidCard
					);

					sp.Commit();
					result = true;
				}
				catch (RGeneralException gen)
				{
					if (sp.IsTransactionActive)
						sp.Rollback();

					// The retry runs only when ShowErrors returns true for the first failure.
					bool needCommit = ShowErrors(gen.ErrorCollection);
					if (needCommit)
					{
						try
						{
							// The retry opens the transaction with a second argument of true and
							// runs the operation with NoValidate.
							sp.BeginTransaction(ScriptState, true);
							Documents.Save(sp);
							foreach (var i in Documents)
								i.Card.SaveDynamicProperties(sp);
							Documents.ExecuteOperation(sp, ScriptState, RNeedValidCardForTreeModes.NoValidate);
							sp.Commit();

							result = true;
						}
						catch (RGeneralException saveException)
						{
							// If the retry raised warnings but no errors, the still-active
							// transaction is committed and the save counts as done.
							if (saveException.ErrorCollection.GetOnlyErrorsCollection.Count > 0)
							{
								if (sp.IsTransactionActive)
									sp.Rollback();

								ShowErrors(saveException.ErrorCollection);
							}
							else
							{
								//Сохраняем с предупреждениями
								if (sp.IsTransactionActive)
								{
									sp.Commit();
									result = true;
								}
							}
						}
						catch (Exception exc)
						{
							if (sp.IsTransactionActive)
								sp.Rollback();
							ShowErrors(exc);
						}
					}
				}
				catch (Exception exc)
				{
					// Any other failure rolls back and reports, and the result stays false.
					if (sp.IsTransactionActive)
						sp.Rollback();
					ShowErrors(exc);
				}
			}
			// True only after one of the commits succeeds.
			return result;
		}

		/// <summary>
		/// Leaves the base hook empty, so a BIN range change triggers nothing here;
		/// OnSelectedDocuments does the same for selection changes.
		/// </summary>
		protected override void OnChangeCardBinRange()
		{
		}

		protected override void OnSelectedDocument()
		{
			RaisePropertyChanged(() => DateOfExpiry);
			RaisePropertyChanged(() => StartingDate);
			RaisePropertyChanged(() => EmbossingClientName);
			RaisePropertyChanged(() => DistributionDepartment);
			RaisePropertyChanged(() => CardOwner);

			// Keeps the current design before clearing the cached cardDesigns, so the rebuilt list
			// can select the same ID, or ID 0 (the empty design) when there was none.
			RCardDising cardDesign = CardDesign;
			cardDesigns = null;
			RaisePropertyChanged(() => CardDesigns);
			CardDesign = CardDesigns.getDisgn(cardDesign != null ? cardDesign.ID : 0) as RCardDising;

			RaisePropertyChanged(() => CardBinRange);
			RaisePropertyChanged(() => IdentText);
			RaisePropertyChanged(() => OnlineParameters);
		}

		protected override void OnSelectedDocuments()
		{

		}

		private void SetEmbossingClientName()
		{
			// Goes through the property setter, so change notification and FixChangeProperty run
			// as with a manual edit.
			EmbossingClientName = GetEmbossingClientName();
		}

		public ICommand GetEmbossingClientNameCommand
		{
			// Each read builds a new command object.
			get { return new RDelegateCommand(SetEmbossingClientName); }
		}
	}
}
