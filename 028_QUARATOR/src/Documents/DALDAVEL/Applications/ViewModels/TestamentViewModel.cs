/*
 * Edits a testament document: the testator's agreements and heirs, where the pay-off comes from
 * (some of the testament's agreements, or one product), and a share-or-amount restriction for each
 * agreement and heir pair. Several getters load their state from the document's links the first
 * time they are read: LegacyAgreementList, SelectedProduct through LoadPayOffParams, and
 * TestamentRestrictions through RefreshTestamentRestrictions. Event handlers then keep that state
 * in step with the agreement and heir lists. The testamentRestrictions rows are shared by the
 * filtered AgreementRestrictions view, by OnValidate and by SaveRestrictions. OnOkCommand asks for
 * confirmation, then calls SaveTestament inside one provider transaction.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

using QUARATOR.Activity.Core;

using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.CoreActivities;
using QUARATOR.BankProduct.Product;

using QUARATOR.Business.Document;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Core;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Legal;
using QUARATOR.Business.Money;
using QUARATOR.Business.Financial;
using QUARATOR.Business;

using QUARATOR.ViewModel.Core;
using QUARATOR.ViewModel.Services;

using QUARATOR.Collection;

using QUARATOR.Documents.DALDAVEL.Applications.Activities;

using QUARATOR.View.Core;

namespace QUARATOR.Documents.DALDAVEL.Applications.ViewModels
{
	/// <summary>
	/// The document, AgreementList, ThirdPartyList, SelectedOnViewAgreements and
	/// DocumentTypicalRestrictions used throughout come from the base view model.
	/// </summary>
	public class TestamentViewModel : ThirdPartyRightsDocumentViewModel<TestamentState>
	{
		#region Fields

		/// <summary>
		/// Taken from Testament.State at the start of SaveGeneralParameters, and written back after
		/// a rollback so the form shows the state from before the failed save.
		/// </summary>
		private IState savepointState;
		/// <summary>
		/// One instance is reused: the property getter clears it and adds the same three parameters
		/// on each read.
		/// </summary>
		private RNamedNullableValueListBase m_SetProductTypicalOperationParameterList = new RNamedNullableValueList();

		/// <summary>
		/// Stays true until the LegacyAgreementList getter has built the list from the document's
		/// pay-off links.
		/// </summary>
		private bool m_bFirstAgreementParamsLoad = true;
		/// <summary>
		/// Cleared by the first LoadPayOffParams call, which runs from the SelectedProduct getter.
		/// </summary>
		private bool m_bFirstProductLoad = true;
		
		private LegacyAgreementViewModel m_SelectedOnViewPayOffAgreement;
		/// <summary>
		/// LoadPayOffParams sets one of these two flags, and SaveAgreements branches on
		/// IsPayOffSourceLegacyAgreements alone. Nothing here clears the other flag when one is
		/// set.
		/// </summary>
		private	bool m_bIsPayOffSourceLegacyAgreements;
		private bool m_bIsPayOffSourceProduct;

		/// <summary>
		/// Reflects the selected agreement only. The setter copies it into every restriction row of
		/// that agreement.
		/// </summary>
		private bool isRestrictionUsed;
		
		private RSum restrictionSumma;
		private decimal? restrictionPart;

		/// <summary>
		/// Keyed by agreement ID: true means heirs' limits on that agreement are shares, false
		/// means amounts. RefreshTestamentRestrictions puts true for every agreement in
		/// AgreementList that has no entry yet.
		/// </summary>
		private Dictionary<decimal, bool> agreementRestrictionType = new Dictionary<decimal, bool>();
		
		/// <summary>
		/// Created on the first AgreementRestrictions read over the shared rows. Its Filter is
		/// replaced on each read.
		/// </summary>
		private RListCollectionView view;

		/// <summary>
		/// Filled on the first LegacyAgreementList read, then kept matching AgreementList by
		/// TestamentViewModel_AgreementListChanged.
		/// </summary>
		private LegacyAgreementViewModelsCollection m_LegacyAgreementList = new LegacyAgreementViewModelsCollection();

		/// <summary>
		/// Holds at least one row per agreement and heir pair. Rows are only ever added; a pair
		/// that leaves the lists is reset to unused, not removed.
		/// </summary>
		private ObservableCollection<ShortObjectRestrictionParams> testamentRestrictions = new ObservableCollection<ShortObjectRestrictionParams>();

		private ITypicalOperation m_SetProductTypicalOperation;

		private RProductBase m_SelectedProduct;

		private ICommand getTestamentRestrictionCommand;

		#endregion

		#region Constructor

		/// <summary>
		/// Before the handlers are hooked, sets the link identifiers and style names that the base
		/// uses. Any exception during setup, including a failed cast of activity to
		/// TestamentActivity, is not rethrown. It becomes the only entry in
		/// ScriptState.ErrorCollection, and the activity is terminated.
		/// </summary>
		public TestamentViewModel(IActivity activity)
			: base(activity)
		{
			m_nDocumentAgreeLinkId = 160;
			m_nDocumentThirdPartyLinkId = 161;
			m_nDocumentOBTP = 667;

			m_sDocumentOwnerOsStyle = "AddTestatorOsStyle";
			m_sAgreementOsStyle = "AddAgreementOsStyle";
			m_sThirdPartyOsStyle = "AddHeirClientOsStyle";
			IsFormEnabled = true;
			DocumentTypicalRestrictionCategory = TypicalRestricitonCategory.TypicalRestrictionForTestament;
			// Subscribed outside the try block, so it is in place even if document setup fails.
			m_LegacyAgreementList.PayOffStatusChanged += m_LegacyAgreementList_PayOffStatusChanged;

			try
			{
				if (((TestamentActivity)activity).WorkingMode == ViewModelEditMode.Create)
				{
					// Only Create mode builds a new testament here, numbered from the current
					// time; other modes keep the Document that the base already holds.
					Testament = new RTestament(true);
					Testament.GenerateNumber(DateTime.Now);
				}
				// Hooked before OnCreateDocument, so these events reach the handlers if they are
				// raised while agreements and heirs are added from the activity.
				AgreementSelectionChanged += TestamentViewModel_AgreementSelectionChanged;
				ThirdPartyListChanged += TestamentViewModel_ThirdPartyListChanged;
				AgreementListChanged += TestamentViewModel_AgreementListChanged;
				OnCreateDocument();

			}
			catch (Exception ex)
			{
				ScriptState.ErrorCollection.Clear();
				ScriptState.ErrorCollection.Add(ex);
				Activity.Terminate();
			}
		}

		/// <summary>
		/// One typical link creates pay-off links for agreements and for the product alike; the
		/// pair IDs below tell the two kinds apart.
		/// </summary>
		private decimal TestamentPayOffSourceLinkId
		{
			get { return 174; }
		}

		private decimal TestamentAgreePayOffSourcePairId
		{
			get { return RTestament.m_nTestamentAgreePayOffSourcePairId; }
		}

		private decimal TestamentProductPayOffSourcePairId
		{
			get { return RTestament.m_nTestamentProductPayOffSourcePairId; }
		}
		#endregion

		#region Properties

		private TestamentActivity PhaseActivity
		{
			get { return base.PhaseActivity as TestamentActivity; }
		}

		public RTestament Testament
		{
			// The "as" cast yields null when Document is not an RTestament.
			get { return this.Document as RTestament; }
			set
			{
				this.Document = value;
				this.RaisePropertyChanged(() => this.Testament);
			}
		}

		public IDictionary<TestamentType, string> TestamentTypes
		{
			get { return EnumUtility.GetDictionary<TestamentType>(); }
		}

		/// <summary>
		/// The setter also raises IsNotaryDocument, so controls bound to it refresh after the type
		/// changes.
		/// </summary>
		public TestamentType SelectedTestamentType
		{
			get
			{
				return Testament.TestamentType;
			}
			set
			{
				Testament.TestamentType = value;
				RaisePropertyChanged(() => this.SelectedTestamentType);
				RaisePropertyChanged(() => this.IsNotaryDocument);
			}
		}

		public bool IsTestamentCancelled
		{
			get
			{
				return Testament.ApplicationState == TestamentState.Canceled;
			}
		}

		/// <summary>
		/// The first read builds one entry per AgreementList item, marked for pay-off when the
		/// document has an agreement pay-off link to that agreement. If any entry is marked, every
		/// other entry is disabled. Example: with agreements A, B and C and a link to B, B is
		/// marked and A and C get IsEnabled false.
		/// </summary>
		public LegacyAgreementViewModelsCollection LegacyAgreementList
		{
			get
			{
				if (m_bFirstAgreementParamsLoad)
				{
					var legacyAgreeList = AgreementList.Select(agreeVM => new LegacyAgreementViewModel(agreeVM.ThirdPartyAgreement,
						Document.ObjectLinkCollection.Where(link => link.TypicalLinkMember.ID == TestamentAgreePayOffSourcePairId &&
																		  link.Member.ID == agreeVM.ThirdPartyAgreement.ID).Count() > 0
						, IsEnabled));
					// legacyAgreeList is a lazy Select, so each pass over it creates new view
					// models. The entry found here is not the same instance as those added below,
					// so the loop below compares by ID.
					var selectedLegacyAgreement = legacyAgreeList.Where(la => la.IsForPayOff).FirstOrDefault();
					foreach (var legacyAgree in legacyAgreeList)
					{
						m_LegacyAgreementList.Add(legacyAgree);
					}
					foreach (LegacyAgreementViewModel legacyAgreementViewModel in m_LegacyAgreementList)
					{
						if (selectedLegacyAgreement != null && legacyAgreementViewModel.ThirdPartyAgreement.ID != selectedLegacyAgreement.ThirdPartyAgreement.ID)
							legacyAgreementViewModel.IsEnabled = !selectedLegacyAgreement.IsForPayOff;
					}
					// Later reads return the same collection, which the AgreementListChanged
					// handler updates.
					m_bFirstAgreementParamsLoad = false;
				}
				return m_LegacyAgreementList; 
			}
		}

		public LegacyAgreementViewModel SelectedOnViewPayOffAgreement
		{
			get { return m_SelectedOnViewPayOffAgreement; }
			set
			{
				m_SelectedOnViewPayOffAgreement = value;
				RaisePropertyChanged(() => this.SelectedOnViewPayOffAgreement);
			}
		}

		/// <summary>
		/// Each read runs RefreshTestamentRestrictions first. Any binding or loop that reads this
		/// property can therefore add missing rows and reset stale ones before it enumerates.
		/// </summary>
		public ObservableCollection<ShortObjectRestrictionParams> TestamentRestrictions
		{
			get
			{
				RefreshTestamentRestrictions();
				return testamentRestrictions;
			}
		}

		/// <summary>
		/// Restrictions can be edited only when exactly one agreement is selected and exactly one
		/// typical restriction exists for the document.
		/// </summary>
		public bool IsRestrictionAvailable
		{
			get
			{
				return IsEnabled && SelectedOnViewAgreements.Count == 1 && DocumentTypicalRestrictions.Count() == 1;
			}
		}

		public bool IsPayOffSourceLegacyAgreements
		{
			get
			{
				return m_bIsPayOffSourceLegacyAgreements;
			}
			set
			{
				m_bIsPayOffSourceLegacyAgreements = value;
				RaisePropertyChanged(() => this.IsPayOffSourceLegacyAgreements);
				// Rerunning the command recomputes IsRestrictionUsed for the selected agreement
				// after the pay-off source changes.
				GetTestamentRestrictionCommand.Execute(null);
				RaisePropertyChanged(() => this.IsRestrictionUsed);
			}
		}

		public bool IsPayOffSourceProduct
		{
			get
			{
				return m_bIsPayOffSourceProduct;
			}
			set
			{
				m_bIsPayOffSourceProduct = value;
				RaisePropertyChanged(() => this.IsPayOffSourceProduct);
				GetTestamentRestrictionCommand.Execute(null);
				RaisePropertyChanged(() => this.IsRestrictionUsed);
			}
		}

		public bool IsRestrictionUsed
		{
			get
			{
				return isRestrictionUsed;
			}
			// With no selected agreement, only the field changes. Otherwise every row of that
			// agreement, one per heir, takes the new value, and AgreementRestrictions is raised so
			// the filtered view is read again.
			set
			{
				isRestrictionUsed = value;
				foreach (ShortObjectRestrictionParams restr in TestamentRestrictions)
				{
					if (SelectedOnViewAgreement != null && restr.RestrictionAgreement.ID == SelectedOnViewAgreement.ID)
					{
						restr.IsRestrictionUsed = isRestrictionUsed;
					}
				}
				RaisePropertyChanged(() => this.IsRestrictionUsed);
				RaisePropertyChanged(() => this.AgreementRestrictions);
			}
		}

		public bool IsTypicalTestamentRestrictionExists
		{
			get
			{
				return DocumentTypicalRestrictions.Count() == 1;
			}
		}


		/// <summary>
		/// Reads true when nothing is selected. The selected agreement must already have an entry
		/// in agreementRestrictionType, which RefreshTestamentRestrictions adds; the indexer throws
		/// otherwise. The setter needs a selected agreement because it reads its ID.
		/// </summary>
		public bool IsRestrictionRelative
		{
			get
			{
				IBaseAgree curAgreement = SelectedOnViewAgreement;
				return curAgreement == null || agreementRestrictionType[curAgreement.ID];
			}
			set
			{
				IBaseAgree curAgreement = SelectedOnViewAgreement;
				agreementRestrictionType[curAgreement.ID] = value;
				RaisePropertyChanged(() => this.IsRestrictionRelative);
				RaisePropertyChanged(() => this.IsRestrictionAbsolute);
			}
		}

		public bool IsRestrictionAbsolute
		{
			get { return !IsRestrictionRelative; }
		}

		public RSum RestrictionSumma
		{
			get
			{
				return restrictionSumma;
			}
			set
			{
				restrictionSumma = value;
				RaisePropertyChanged(() => this.RestrictionSumma);
			}
		}

		public decimal? RestrictionPart
		{
			get
			{
				return restrictionPart;
			}
			set
			{
				restrictionPart = value;
				RaisePropertyChanged(() => this.RestrictionPart);
			}
		}

		/// <summary>
		/// With exactly one agreement selected, returns the shared view filtered to that
		/// agreement's rows that are in use and whose heir is still in ThirdPartyList. Any other
		/// selection count returns a new empty view. Example: with A selected and rows (A,X used),
		/// (A,Y unused) and (B,X used), only (A,X) shows.
		/// </summary>
		public RListCollectionView AgreementRestrictions
		{
			get
			{
				if (view == null)
				{
					view = new RListCollectionView(TestamentRestrictions);
				}
				if (SelectedOnViewAgreements.Count == 1)
				{
					// The filter checks the counts again when it runs, because the view can
					// refresh after the selection or heir list has changed.
					view.Filter = obj => SelectedOnViewAgreements.Count != 0 && ThirdPartyList.Count != 0
						&& (((ShortObjectRestrictionParams)obj).RestrictionAgreement.ID == ((ThirdPartyAgreementViewModel)SelectedOnViewAgreements[0]).ThirdPartyAgreement.ID
						&& ((ShortObjectRestrictionParams)obj).IsRestrictionUsed
						&& ThirdPartyList.Where(client => client.ThirdParty.ID == ((ShortObjectRestrictionParams)obj).RestrictionClient.ID).Count() > 0);
					return view;
				}
				else
				{
					return new RListCollectionView(new ObservableCollection<ShortObjectRestrictionParams>());
				} 
			}
		}

		/// <summary>
		/// Fetched once from the business object factory and cached. It is null if the factory
		/// returns something that is not an ITypicalOperation.
		/// </summary>
		public ITypicalOperation SetProductTypicalOperation
		{
			get
			{
				if (m_SetProductTypicalOperation == null)
				{
					m_SetProductTypicalOperation = QUARATOR.BusinessFactory.RBusinessObjectFactory.Current
						.GetObject(1555, typeof(ITypicalOperation)) as ITypicalOperation;
				}

				return m_SetProductTypicalOperation;
			}
		}

		public RNamedNullableValueListBase SetProductTypicalOperationParameterList
		{
			get
			{
				// Clearing first means the three fixed entries never pile up over repeated reads.
				// Anything a caller added to the returned list is lost on the next read.
				m_SetProductTypicalOperationParameterList.Clear();

				RNamedNullableValue nnv = new RNamedNullableValue("ТипВладельцаДоговора",
					new StringWrapper("101"));
				m_SetProductTypicalOperationParameterList.Add(nnv);

				nnv = new RNamedNullableValue("Состояние", new StringWrapper("1"));
				m_SetProductTypicalOperationParameterList.Add(nnv);

				nnv = new RNamedNullableValue("ВыбиратьОбъект", new StringWrapper("1"));
				m_SetProductTypicalOperationParameterList.Add(nnv);

				return m_SetProductTypicalOperationParameterList;
			}
		}

		/// <summary>
		/// Reading this property loads the pay-off source from the document the first time. The
		/// setter raises a change only when the reference differs.
		/// </summary>
		public RProductBase SelectedProduct
		{
			get
			{
				LoadPayOffParams();
				return m_SelectedProduct;
			}
			set
			{
				if (m_SelectedProduct != value)
				{
					m_SelectedProduct = value;
					RaisePropertyChanged(() => this.SelectedProduct);
				}
			}
		}

		private void LoadPayOffParams()
		{
			if (m_bFirstProductLoad)
			{
				// The flag is cleared before the work, so a read of SelectedProduct triggered
				// while the setters below raise notifications returns at once instead of loading
				// again.
				m_bFirstProductLoad = false;

				// When product pay-off links exist, the first one's member becomes the selected
				// product and the source is the product. A document with no such link defaults to
				// the agreements source.
				if (Document.ObjectLinkCollection.Where(testlink => testlink.TypicalLinkMember.ID == TestamentProductPayOffSourcePairId).Count() > 0)
				{
					var selectedProduct = Document.ObjectLinkCollection.Where(testlink => testlink.TypicalLinkMember.ID == TestamentProductPayOffSourcePairId)
						.Select(link => new RProductBase(link.Member.ID, 666)).FirstOrDefault();

					SelectedProduct = selectedProduct;
					IsPayOffSourceProduct = true;
				}
				else
				{
					IsPayOffSourceLegacyAgreements = true;
				}
			}
		}

		/// <summary>
		/// Created once. Its can-execute delegate returns true, so each Execute(null) call in this
		/// class runs the body.
		/// </summary>
		public ICommand GetTestamentRestrictionCommand
		{
			get
			{
				return this.getTestamentRestrictionCommand ?? (this.getTestamentRestrictionCommand
					= new RDelegateCommand(
						() => GetTestamentRestrictionCommandExecute(),
						() => GetTestamentRestrictionCommandCanExecute()
					));
			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// With one agreement selected, the result is true when any of its rows, used or not, has a
		/// part of 0 or more or a sum amount of 0 or more. Example: a row with part 0 gives true;
		/// rows where both are null give false. With any other selection count the result is false.
		/// </summary>
		private void GetTestamentRestrictionCommandExecute()
		{
			bool res = SelectedOnViewAgreements.Count == 1 ?
			                 TestamentRestrictions.Where(r => (r.RestrictionAgreement.ID == ((ThirdPartyAgreementViewModel)SelectedOnViewAgreements[0]).ThirdPartyAgreement.ID &&
			                                               ((r.RestrictionPart != null && r.RestrictionPart >= 0) || (r.RestrictionSumma != null && r.RestrictionSumma.Amount >= 0))
			                                              )).Count() > 0 :
			                                              false;
			// Goes through the setter, so the result is also written into every row of the
			// selected agreement.
			IsRestrictionUsed = res;
			RaisePropertyChanged(() => this.AgreementRestrictions);
		}
		
		
		private bool GetTestamentRestrictionCommandCanExecute()
		{
			return true;
		}

		protected override void OnOkCommand(object param)
		{
			// A null parameter means a plain save of a new testament.
			TestamentSaveModes saveMode = param == null ? TestamentSaveModes.SaveNew : (TestamentSaveModes)param;

			if (this.EditMode == ViewModelEditMode.Create || this.EditMode == ViewModelEditMode.Edit)
			{
				string caption = string.Empty;
				switch (saveMode)
				{
					case TestamentSaveModes.SaveNew:
						caption = "Сохранить?";
						break;
					case TestamentSaveModes.SaveRegistered:
						caption = "Зарегистрировать завещание?";
						break;
					case TestamentSaveModes.Delete:
						caption = "Удалить завещание?";
						break;
					default:
						break;
				}

				// For a mode value not listed above, the caption is empty and the dialog is still
				// shown.
				MessageBoxServiceResult result = MessageBox.Show(caption, "Подтверждение операции", MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Question);
				if (result == MessageBoxServiceResult.Yes)
				{
					// The provider is returned through Dispose at the end of the using block. The
					// lock serialises use of that provider object while the transaction runs.
					using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
					{
						lock (provider)
						{
							try
							{
								provider.BeginTransaction(base.ScriptState);
								SaveTestament(saveMode, provider);
								provider.Commit();

								base.OnOkCommand();
							}
							catch (RGeneralException ex)
							{
								// Rollback happens only while the transaction is still open. The
								// testament then gets back the state captured by
								// SaveGeneralParameters.
								if (provider.IsTransactionActive)
								{
									provider.Rollback();
									Testament.State = savepointState;
									RaisePropertyChanged(() => this.Testament);
								}

								// ShowErrors returns whether to try again. A retry repeats the
								// whole SaveTestament on the same in-memory testament, which
								// captures savepointState again.
								bool retry = base.ShowErrors(ex.ErrorCollection);
								if (retry)
								{
									try
									{
										provider.BeginTransaction(base.ScriptState);
										SaveTestament(saveMode, provider);
										provider.Commit();

										base.OnOkCommand();
									}
									catch (RGeneralException retryException)
									{
										// When the failure carries no true errors, only warnings,
										// the still-open transaction is committed and the command
										// completes as a success.
										if (retryException.ErrorCollection.GetOnlyErrorsCollection.Count > 0)
										{
											if (provider.IsTransactionActive)
											{
												provider.Rollback();
												Testament.State = savepointState;
												RaisePropertyChanged(() => this.Testament);
											}

											base.ShowErrors(retryException.ErrorCollection);
										}
										else
										{
											if (provider.IsTransactionActive)
											{
												provider.Commit();

												base.OnOkCommand();
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Order matters. General parameters capture the savepoint state and set the owner first,
		/// and agreement links come next. Restrictions come last, after the agreements and heirs,
		/// because they read both lists. SaveRestrictions throws when an agreement has no main
		/// account, which stops the save before Testament.Save.
		/// </summary>
		private void SaveTestament(TestamentSaveModes mode, IRSaveProvider provider)
		{
			SaveGeneralParameters(mode);
			SaveAgreements();
			SaveThirdPartyList();
			SaveRestrictions(provider);

			Testament.Save(provider);
		}
		
		private void SaveGeneralParameters(TestamentSaveModes mode)
		{
			// Captured before any change below, so a rollback in OnOkCommand can restore it.
			savepointState = Testament.State;
			switch (mode)
			{
				case TestamentSaveModes.SaveNew:
					// A plain save sets the current user into OIDS each time, while a registering
					// save fills it only when it is 0.
					Testament.OIDS = (decimal)REnvironment.Current.User.ID;
					break;
				case TestamentSaveModes.SaveRegistered:
					if (Testament.OIDS == 0 && Testament.OIDS != null)
						Testament.OIDS = (decimal)REnvironment.Current.User.ID;
					
					Testament.ApplicationState = TestamentState.Registered;
					break;
				case TestamentSaveModes.Delete:
					// Only a testament in state New gets Deleted set. In any other state a message
					// is shown and the rest of the save still runs.
					if (Testament.ApplicationState != TestamentState.New)
					{
						MessageBox.Show("Удалить можно только завещание находящееся в состоянии 'Создано'", "Ошибка", MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Question);
					}
					else
					{
						Testament.Deleted = true;
					}
					break;
				default:
					break;
			}
			Testament.Owner = DocumentOwner;
			// The notary registration date is kept only for notary documents and cleared
			// otherwise.
			if (IsNotaryDocument)
			{
				Testament.DateNotaryRegistration = NotaryDate;
			}
			else
			{
				Testament.DateNotaryRegistration = null;
			}
		}

		/// <summary>
		/// Links are only flagged Deleted, never removed from the collection. With the agreements
		/// source, each marked agreement without a pay-off link gets one that starts now. Agreement
		/// links whose agreement is no longer marked are flagged, and so is every product link.
		/// Example: marked A, existing links to A and B; B's link is flagged. The product branch
		/// mirrors this.
		/// </summary>
		protected override void SaveAgreements()
		{
			base.SaveAgreements();

			if (IsPayOffSourceLegacyAgreements)
			{
				foreach (var agreeVM in LegacyAgreementList.Where(agreeVM => agreeVM.IsForPayOff))
				{
					if (Testament.ObjectLinkCollection.FindLink(TestamentAgreePayOffSourcePairId, agreeVM.ThirdPartyAgreement) == null)
					{
						ITypicalLink typicalLink = RTypicalLink.GetTypicalLink(TestamentPayOffSourceLinkId);
						RObjectLink objectLink = (RObjectLink)typicalLink.GetLink(Testament, agreeVM.ThirdPartyAgreement, RTypicalLinkMemberState.Active);
						objectLink.StartDate = DateTime.Now;
						Testament.ObjectLinkCollection.Add(objectLink);
					}
				}
				foreach (RObjectLink link in Testament.ObjectLinkCollection.Where(link => link.TypicalLinkMember.ID == TestamentAgreePayOffSourcePairId))
				{
					if (LegacyAgreementList.Where(aVM => aVM.ThirdPartyAgreement.ID == link.Member.ID && aVM.IsForPayOff).Count() == 0)
					{
						link.Deleted = true;
					}
				}

				foreach (RObjectLink link in Testament.ObjectLinkCollection.Where(link => link.TypicalLinkMember.ID == TestamentProductPayOffSourcePairId))
				{
					link.Deleted = true;
				}
			}
			else
			{
				// This branch reads SelectedProduct.ID, so it needs a selected product whenever
				// the agreements flag is off.
				if (Testament.ObjectLinkCollection.FindLink(TestamentProductPayOffSourcePairId, SelectedProduct) == null)
				{
					ITypicalLink typicalLink = RTypicalLink.GetTypicalLink(TestamentPayOffSourceLinkId);
					RObjectLink objectLink = (RObjectLink)typicalLink.GetLink(Testament, SelectedProduct, RTypicalLinkMemberState.Active);
					objectLink.StartDate = DateTime.Now;
					Testament.ObjectLinkCollection.Add(objectLink);
				}

				foreach (RObjectLink link in Testament.ObjectLinkCollection.Where(link => link.TypicalLinkMember.ID == TestamentProductPayOffSourcePairId))
				{
					if (link.Member.ID != SelectedProduct.ID)
					{
						link.Deleted = true;
					}
				}

				foreach (RObjectLink link in Testament.ObjectLinkCollection.Where(link => link.TypicalLinkMember.ID == TestamentAgreePayOffSourcePairId))
				{
					link.Deleted = true;
				}
			}
		}

		private void SaveRestrictions(IRSaveProvider provider)
		{
			// This query runs lazily, so each use re-reads the document's restrictions. Each
			// restriction link with an end of TypeID 105 is turned into a restriction, taken from
			// the other end, and an agreement, taken as the Owner of the RAccount end. Only
			// agreements of TypeID 101 are kept.
			var agreementRestrictions = Document.ObjectRestrictionCollection.SelectMany(r => r.ObjectLinkCollection
																.Where(link => link.Member.TypeID == 105 || link.Owner.TypeID == 105))
																.Select(link => new { Id = link.ID,
																	Restriction = link.Owner.TypeID == 105 ? link.Member as RObjectRestriction : link.Owner as RObjectRestriction,
																	Agreement = (link.Owner.TypeID == 105 ? link.Owner as RAccount : link.Member as RAccount).Owner })
																.Where(a => a.Agreement.TypeID == 101);

			foreach (var agreeVM in AgreementList)
			{
				var restrs = TestamentRestrictions.Where(r => r.RestrictionAgreement.ID == agreeVM.ThirdPartyAgreement.ID);
				if (restrs.Count() > 0)
				{
					foreach (ShortObjectRestrictionParams restrparams in restrs)
					{
						if (restrparams.IsRestrictionUsed)
						{
							// An existing restriction is matched by agreement and heir. Without
							// one, a new restriction is built below.
							var existRestriction = agreementRestrictions.Where(a => a.Agreement.ID == agreeVM.ThirdPartyAgreement.ID && a.Restriction.ClientId == restrparams.RestrictionClient.ID).FirstOrDefault();
							RObjectRestriction restriction;
							if (existRestriction != null)
							{
								restriction = existRestriction.Restriction;
								if (restrparams.IsRestrictionUsed == false)
								{
									restriction.Deleted = true;
								}
							}
							else
							{
								// A new restriction starts with zero temporary count and a zero
								// temporary sum in the agreement's currency. Its state follows the
								// testament state: New, InForce, and Canceled or
								// Executed.
								restriction = QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.CreateObject(typeof(RObjectRestriction)) as RObjectRestriction;
								restriction.New = true;
								restriction.Comment = "Ограничение, созданное по завещанию";
								restriction.Flag = restrparams.TypicalRestriction.Flag;
								restriction.Owner = Testament;
								if (Testament.ApplicationState == QUARATOR.Business.Document.TestamentState.New)
								{
									restriction.ApplicationState = QUARATOR.Common.RObjectRestrictionState.StateNotRegistred;
								}
								if (Testament.ApplicationState == QUARATOR.Business.Document.TestamentState.InForce)
								{
									restriction.ApplicationState = QUARATOR.Common.RObjectRestrictionState.StateRegistered;
								}
								if (Testament.ApplicationState == QUARATOR.Business.Document.TestamentState.Canceled ||
								    Testament.ApplicationState == QUARATOR.Business.Document.TestamentState.Executed)
								{
									restriction.ApplicationState = QUARATOR.Common.RObjectRestrictionState.StateCanceled;
								}
								restriction.TempCount = 0;
								restriction.TempSum = new RSum { Currency = agreeVM.ThirdPartyAgreement.AgreeCurrency };
							}
							// These values are copied on every save, so edits in a row overwrite
							// what an existing restriction stored.
							restriction.SourceCount = restrparams.RestrictionOperationCount;
							restriction.SourceSum = restrparams.RestrictionSumma;
							restriction.RestrictionPart = restrparams.RestrictionPart;
							restriction.ClientId = restrparams.RestrictionClient.ID;
							restriction.RestrictionType = restrparams.TypicalRestriction;

							// The restriction is linked to the agreement's first main account.
							// Without one, the RGeneralException aborts the save and OnOkCommand
							// rolls back.
							IAccount mainAccount = agreeVM.ThirdPartyAgreement.MainAccounts.FirstOrDefault();
							if (mainAccount == null)
							{
								RErrorCollection errorCollection = new RErrorCollection("TEXT",
									string.Format("Не найден основной счет договора №={0},ID={1}, действующий на дату {2}", agreeVM.ThirdPartyAgreement.Name,
									agreeVM.ThirdPartyAgreement.ID, REnvironment.Current.OperDate));

								throw new RGeneralException(errorCollection);
							}

							ITypicalLink typLink = RTypicalLink.GetTypicalLink(8);
							IObjectLink link = typLink.GetLink(restriction, mainAccount, RTypicalLinkMemberState.Active);
							// The check by member ID stops a repeated save from adding a second
							// link to the same account.
							if (restriction.ObjectLinkCollection.Where(link2 => link2.Member.ID == mainAccount.ID).Count() == 0)
							{
								restriction.ObjectLinkCollection.Add(link);
							}

							// existRestriction is null only for a restriction built above. When
							// IsRestrictionSet is false, that new restriction is never attached to
							// the document.
							if (restriction.New && existRestriction == null && restrparams.IsRestrictionSet)
							{
								Testament.ObjectRestrictionCollection.Add(restriction);
							}
						}
					}
				}
			}

			//Если для данного завещания ранее были установлены ограничения (например, при редактировании завещания)
			//и были удалены связи между наследниками и договорами - такие ограничения надо удалять
			foreach (ShortObjectRestrictionParams testamentRestriction in TestamentRestrictions)
			{
				// Three checks run in order, and the first one that finds anything wins. An unused
				// row flags its own agreement and heir restrictions. An agreement gone from
				// AgreementList flags all restrictions on that agreement. An heir gone from
				// ThirdPartyList flags all that heir's restrictions.
				IEnumerable<RObjectRestriction> restrictionForDeletion = null;
				if (!testamentRestriction.IsRestrictionUsed)
				{
					restrictionForDeletion = agreementRestrictions.Where(a => a.Agreement == testamentRestriction.RestrictionAgreement
							&& a.Restriction.ClientId == testamentRestriction.RestrictionClient.ID)
							.Select(a => a.Restriction);
				}

				if (restrictionForDeletion == null || restrictionForDeletion.Count() == 0)
				{
					if (AgreementList.Where(a => a.ThirdPartyAgreement.ID == testamentRestriction.RestrictionAgreement.ID).Count() == 0)
					{
						restrictionForDeletion = agreementRestrictions.Where(a => a.Agreement.ID == testamentRestriction.RestrictionAgreement.ID)
							.Select(a => a.Restriction);
					}
				}

				if (restrictionForDeletion == null || restrictionForDeletion.Count() == 0)
				{
					if (ThirdPartyList.Where(c => c.ThirdParty.ID == testamentRestriction.RestrictionClient.ID).Count() == 0)
					{
						restrictionForDeletion = agreementRestrictions.Where(a => a.Restriction.ClientId == testamentRestriction.RestrictionClient.ID)
							.Select(a => a.Restriction);
					}
				}

				if (restrictionForDeletion != null && restrictionForDeletion.Count() > 0)
				{
					foreach (RObjectRestriction restrToDelete in restrictionForDeletion)
					{
						restrToDelete.Deleted = true;
					}
				}
			}
		}

		protected override void OnCreateDocument()
		{
			base.OnCreateDocument();
			// Only Create mode takes the agreement and heir lists from the activity.
			if (EditMode == ViewModelEditMode.Create)
			{
				AddAgreementsFromList(((TestamentActivity)PhaseActivity).AgreeList, false);
				AddThirdPartiesFromList(((TestamentActivity)PhaseActivity).ClientList);
				// With auto-confirm on, the new testament starts in state Registered.
				if (((TestamentActivity)PhaseActivity).AutoConfirm == true)
				{
					Testament.ApplicationState = TestamentState.Registered;
					RaisePropertyChanged(() => this.DocumentStateName);
				}
			}
		}

		/// <summary>
		/// Works in three passes. The first call loads one used row per restriction stored on the
		/// document. Every call then adds an unused row for each missing agreement and heir pair,
		/// and sets share mode for new agreements. Finally, rows whose heir or agreement left the
		/// lists are reset to unused. Example: 2 agreements and 3 heirs give at least 6 rows.
		/// </summary>
		private void RefreshTestamentRestrictions()
		{
			//если загрузка параметров ограничений происходит в первый раз - надо загрузить параметры в соответствии
			//с хранившимися в ограничениях данных
			if (m_bFirstRestrictionParamsLoad)
			{
				// The flag is cleared before loading, so an exception thrown below leaves the
				// remaining stored restrictions unloaded on later calls too.
				m_bFirstRestrictionParamsLoad = false;

				if (Testament.ObjectRestrictionCollection != null)
				{
					foreach (RObjectRestriction restriction in Testament.ObjectRestrictionCollection)
					{
						// Each stored restriction must have a link with an end of TypeID 105; the
						// agreement is the Owner of the RAccount at that end.
						RObjectLink link = restriction.ObjectLinkCollection.Where(l => l.Member.TypeID == 105 || l.Owner.TypeID == 105)
							.FirstOrDefault() as RObjectLink;
						RBaseAgree agree = link.Owner.TypeID == 105 ?
							(link.Owner as RAccount).Owner as RBaseAgree : (link.Member as RAccount).Owner as RBaseAgree;

						if (ThirdPartyList.Where(client => client.ThirdParty.ID == restriction.ClientId).Count() == 0)
						{
							// A stored restriction whose heir is missing from ThirdPartyList stops
							// the load with this exception.
							throw new RGeneralException(string.Format("По договору AGID={0} существует ограничение OBID{1}, которое привязано к клиенту CLID={2}, отсутствующего в списке наследников", agree.ID, restriction.ID, restriction.ClientId));
						}

						ObservableCollection<ShortObjectRestrictionParams> oc = testamentRestrictions;

						ShortObjectRestrictionParams newRestriction = new ShortObjectRestrictionParams(true);
						newRestriction.RestrictionAgreement = agree;
						// The first typical restriction is used, or null when the document has
						// none.
						newRestriction.TypicalRestriction = DocumentTypicalRestrictions.FirstOrDefault();
						newRestriction.RestrictionOperationCount = restriction.SourceCount;
						newRestriction.RestrictionPart = restriction.RestrictionPart;
						newRestriction.RestrictionSumma = (RSum)restriction.SourceSum;
						newRestriction.RestrictionClient = ThirdPartyList.Where(clientVM => clientVM.ThirdParty.ID == restriction.ClientId).First().ThirdParty;
						newRestriction.IsRestrictionUsed = true;

						oc.Add(newRestriction);
					}
				}
			}

			//заполнить TestamentRestrictions своими данными, соответствующими договорам и клиентам, приобщенным к наследству
			//эти данные - в том числе тип ограничения из подтипа "завещание"
			foreach (ThirdPartyAgreementViewModel agreeVM in AgreementList)
			{
				foreach (ThirdPartyViewModel clientVM in ThirdPartyList)
				{
					if (testamentRestrictions.Where(r => r.RestrictionAgreement.ID == agreeVM.ThirdPartyAgreement.ID &&
						r.RestrictionClient.ID == clientVM.ThirdParty.ID).Count() == 0)
					{
						ShortObjectRestrictionParams newRestr = new ShortObjectRestrictionParams(true);
						newRestr.IsRestrictionUsed = false;
						newRestr.RestrictionAgreement = agreeVM.ThirdPartyAgreement;
						newRestr.RestrictionClient = clientVM.ThirdParty;
						newRestr.TypicalRestriction = DocumentTypicalRestrictions.FirstOrDefault();
						testamentRestrictions.Add(newRestr);
					}
				}
				if (!agreementRestrictionType.ContainsKey(agreeVM.ThirdPartyAgreement.ID))
				{
					// An agreement seen for the first time starts in share mode; a mode chosen
					// earlier is kept on later refreshes.
					agreementRestrictionType.Add(agreeVM.ThirdPartyAgreement.ID, true);
				}
			}

			//При удалении связей завещания с договором или со связанным клиентом - надо скидывать состояние ограничения (IsRestrictionUsed = false)
			//договорам и клиентам, которые более не фигурируют 
			IEnumerable<ShortObjectRestrictionParams> restrictionsToReset = testamentRestrictions.Where(
				restriction =>
					ThirdPartyList.Where(c => c.ThirdParty.ID == restriction.RestrictionClient.ID).Count() == 0);

			IEnumerable<ShortObjectRestrictionParams> restrictionsToReset2 = testamentRestrictions.Where(
				restriction =>
					AgreementList.Where(a => a.ThirdPartyAgreement.ID == restriction.RestrictionAgreement.ID).Count() == 0);

			foreach (ShortObjectRestrictionParams restriction in restrictionsToReset)
			{
				restriction.IsRestrictionUsed = false;
			}

			foreach (ShortObjectRestrictionParams restriction in restrictionsToReset2)
			{
				restriction.IsRestrictionUsed = false;
			}
		}

		protected override void OnValidate(object param)
		{
			// Errors from an earlier run are cleared. A Delete save skips every check here, but
			// base.OnValidate still runs.
			m_ValidationErrors.Clear();

			TestamentSaveModes saveMode = param == null ? TestamentSaveModes.SaveNew : (TestamentSaveModes)param;

			if (saveMode != TestamentSaveModes.Delete)
			{
				if (string.IsNullOrEmpty(Testament.Name))
					m_ValidationErrors.Add(new RGeneralException("TEXT", "Не заполнено поле номер документа"));

				if (DocumentOwner == null)
					m_ValidationErrors.Add(new RGeneralException("TEXT", "Не указан завещатель"));

				if (ThirdPartyList.Count == 0)
					m_ValidationErrors.Add(new RGeneralException("TEXT", "Не выбраны наследники"));

				if (AgreementList.Count == 0)
					m_ValidationErrors.Add(new RGeneralException("TEXT", "Не указаны договоры, входящие в завещание"));

				if (IsPayOffSourceLegacyAgreements)
				{
					if (LegacyAgreementList.Where(agreeVM => agreeVM.IsForPayOff).Count() == 0)
						m_ValidationErrors.Add(new RGeneralException("TEXT", "Должен быть выбран хотя бы один договор выплаты"));
				}
				if (IsPayOffSourceProduct && SelectedProduct == null)
				{
					m_ValidationErrors.Add(new RGeneralException("TEXT", "Продукт автооткрываемого договора не задан"));
				}

				//Проверяем данные об ограничениях
				if (TestamentRestrictions.Count > 0)
				{
					if (DocumentTypicalRestrictions.Count() == 0)
					{
						m_ValidationErrors.Add(new RGeneralException("TEXT", "Отсутствует типовое ограничение для реализации долей в завещаниях"));
					}
					if (DocumentTypicalRestrictions.Count() > 1)
					{
						m_ValidationErrors.Add(new RGeneralException("TEXT", "Типовое ограничение для завещаний должно быть одно"));
					}

					foreach (ThirdPartyAgreementViewModel agreeVM in AgreementList)
					{
						// Parts of used rows are summed per agreement, with null counted as 0.
						// Example: 50 and 30 give 80, which produces a warning, not an error. A
						// total of 0 produces nothing.
						decimal part = TestamentRestrictions.Where(r => r.RestrictionAgreement.ID == agreeVM.ThirdPartyAgreement.ID && r.IsRestrictionUsed)
							.Sum(r =>
							{
								if (r.RestrictionPart == null)
									return 0;
								else
									return (decimal)r.RestrictionPart;
							});
						if (part > 0 && part != 100)
						{
							m_ValidationErrors.Add(new RWarning("TEXT", string.Format("Для договора ID {0} сумма долей не равна 100%", agreeVM.ThirdPartyAgreement.ID)));
						}
					}

					foreach (ShortObjectRestrictionParams restr in TestamentRestrictions)
					{
						// Rows in use that are not fully set are checked separately for a missing
						// part and a missing sum, depending on which kind the row uses.
						if (restr.IsRestrictionUsed && !restr.IsRestrictionSet)
						{
							if (restr.IsRestrictionPartUsed && !restr.IsRestrictionPartSet)
							{
								m_ValidationErrors.Add(new RGeneralException("TEXT", string.Format("Не задана доля для наследника {0}", restr.RestrictionClient.FullName)));
							}
							if (restr.IsRestrictionSummaUsed && !restr.IsRestrictionSummaSet)
							{
								m_ValidationErrors.Add(new RGeneralException("TEXT", string.Format("Не задана сумма ограничения для наследника {0}", restr.RestrictionClient.FullName)));
							}
						}
						if (restr.IsRestrictionUsed)
						{
							if (restr.RestrictionPart > 100)
							{
								m_ValidationErrors.Add(new RGeneralException("TEXT", "Доля не может быть больше 100%"));
								// The loop stops at the first part above 100, so this error is
								// added at most once.
								break;
							}
						}
					}
				}
			}

			base.OnValidate();
		}

		/// <summary>
		/// Changing which agreements pay off reruns the restriction command and refreshes the
		/// dependent flags.
		/// </summary>
		void m_LegacyAgreementList_PayOffStatusChanged(object sender, EventArgs e)
		{
			GetTestamentRestrictionCommand.Execute(null);
			RaisePropertyChanged(() => this.IsRestrictionAvailable);
			RaisePropertyChanged(() => this.IsRestrictionUsed);
		}

		/// <summary>
		/// The rows are refreshed first so the filtered view reflects the new heirs. An empty view
		/// clears IsRestrictionUsed, which writes false into the rows of the selected agreement.
		/// </summary>
		void TestamentViewModel_ThirdPartyListChanged(object sender, EventArgs e)
		{
			RefreshTestamentRestrictions();

			RListCollectionView restrList = this.AgreementRestrictions;
			if (restrList.Count == 0)
			{
				IsRestrictionUsed = false;
			}
			else
			{
				RaisePropertyChanged(() => this.AgreementRestrictions);
			}
		}

		void TestamentViewModel_AgreementSelectionChanged(object sender, EventArgs e)
		{
			RaisePropertyChanged(() => this.IsRestrictionUsed);
			RaisePropertyChanged(() => this.IsRestrictionAvailable);
		}

		/// <summary>
		/// Reading LegacyAgreementList here builds it on first use from the current AgreementList.
		/// Removals are collected first and applied after the loop, so the collection is not
		/// changed while it is being enumerated. Removals compare agreements by ID; additions
		/// compare agreement references.
		/// </summary>
		private void TestamentViewModel_AgreementListChanged(object sender, EventArgs e)
		{
			IList<LegacyAgreementViewModel> removedLegacyAgreementList = new List<LegacyAgreementViewModel>();
			foreach (LegacyAgreementViewModel lap in LegacyAgreementList)
			{
				if (AgreementList.Where(agreeVM => agreeVM.ThirdPartyAgreement.ID == lap.ThirdPartyAgreement.ID).Count() == 0)
				{
					removedLegacyAgreementList.Add(lap);
				}
			}
			foreach (LegacyAgreementViewModel lap in removedLegacyAgreementList)
			{
				LegacyAgreementList.Remove(lap);
			}

			IList<ThirdPartyAgreementViewModel> addedAgreements = new List<ThirdPartyAgreementViewModel>();
			foreach (ThirdPartyAgreementViewModel agreeVM in AgreementList)
			{
				if (LegacyAgreementList.Where(lap => lap.ThirdPartyAgreement == agreeVM.ThirdPartyAgreement).Count() == 0)
				{
					addedAgreements.Add(agreeVM);
				}
			}

			foreach (ThirdPartyAgreementViewModel agreeVM in addedAgreements)
			{
				// Entries added later start unmarked, with IsEnabled taken from the form, not from
				// the disable rule applied on the first build.
				LegacyAgreementList.Add(new LegacyAgreementViewModel(agreeVM.ThirdPartyAgreement, false, IsEnabled));
			}
		}

		#endregion

	}
}
