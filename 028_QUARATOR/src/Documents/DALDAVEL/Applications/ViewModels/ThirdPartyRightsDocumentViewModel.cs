/*
 * Backs an editable phase screen for a document whose owner, linked agreements and third parties
 * the user picks through typical operations. Each add command calls RunOperation, which starts an
 * operation-engine activity with a parameter list and a termination handler. The handler reads the
 * chosen object ID into SelectedObjectID through OperationFinishedHandler, then sets
 * DocumentOwner, SelectedAgreement or SelectedThirdParty, which skip duplicates and append
 * view-model rows. The Document property lazily obtains the RDocument<T> from a single operation
 * document, from the activity or from the factory, and the agreement and third-party lists fill
 * from it on first read. OwnerType selects which owner and agreement operations and parameter
 * lists are used. SaveAgreements and SaveThirdPartyList write the lists back as object links,
 * adding missing links and flagging stale ones deleted, and OnValidate checks the document dates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

using QUARATOR.Activity.Core;
using QUARATOR.Activity.OperationEngine;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Agree;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.Service;
using QUARATOR.Business.Document;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Controls;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Documents.DALDAVEL.Applications.Activities;
using QUARATOR.TypeManager;
using QUARATOR.Unity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;

namespace QUARATOR.Documents.DALDAVEL.Applications.ViewModels
{
	/// <summary>
	/// T is only constrained to IConvertible and passed through to RDocument&lt;T&gt;;
	/// PhaseActivity expects the activity given to the constructor to implement
	/// IThirdPartyRightsActivity.
	/// </summary>
	public class ThirdPartyRightsDocumentViewModel<T> : RBaseEditablePhaseViewModel where T : IConvertible
	{
		#region fields & properties
		/// <summary>
		/// Cached document; stays null until the Document getter resolves it or the protected
		/// setter assigns it.
		/// </summary>
		private RDocument<T> m_Document;

		private ObservableCollectionWithViewFactory<ThirdPartyAgreementViewModel> m_AgreementList = new ObservableCollectionWithViewFactory<ThirdPartyAgreementViewModel>();
		private ObservableCollectionWithViewFactory<ThirdPartyViewModel> m_ThirdPartyList = new ObservableCollectionWithViewFactory<ThirdPartyViewModel>();

		/// <summary>
		/// These flags turn false after the first read of AgreementList or ThirdPartyList copies
		/// the document's items, so later reads return the rows as edited.
		/// </summary>
		private bool m_bAgreementsFirstLoad = true;
		private bool m_bThirdPartyListFirstLoad = true;

		/// <summary>
		/// One permission checker is reused by every _checkAgreeLinkPermission call, which
		/// overwrites all of its inputs before each Execute.
		/// </summary>
		private RCheckLinkPermission m_CheckLinkPermission = new RCheckLinkPermission();

		protected bool m_bFirstRestrictionParamsLoad = true;

		/// <summary>
		/// Filled lazily from system preferences by DocumentTypicalRestrictions.
		/// </summary>
		protected IEnumerable<ITypicalRestriction> m_TypicalRestrictionCollection;
		protected ObservableCollection<object> m_AgrementGridToolbarItems;
		protected ObservableCollection<object> m_ThirdPartyGridToolbarItems;

		private ITypicalOperation m_SetNaturalAgreement1194TypicalOperation;
		private ITypicalOperation m_SetNaturalAgreement1615TypicalOperation;
		/// <summary>
		/// The agreement and owner operations are loaded in the constructor and can be replaced
		/// through the Redefine methods; SetAgreementTypicalOperation and SetOwnerTypicalOperation
		/// pick among them by OwnerType.
		/// </summary>
		private ITypicalOperation m_SetLegalAgreementTypicalOperation;
		private ITypicalOperation m_SetNaturalOwnerTypicalOperation;
		private ITypicalOperation m_SetLegalOwnerTypicalOperation;

		private IMessageBoxService messageBox;

		/// <summary>
		/// Typical link ID used both for the permission check and to build new document–agreement
		/// links; matching existing links uses Document.DocumentAgreePairId instead.
		/// </summary>
		protected decimal m_nDocumentAgreeLinkId
		{
			get;
			set;
		}

		/// <summary>
		/// Typical link ID from which SaveThirdPartyList builds new document–third-party links.
		/// </summary>
		protected decimal m_nDocumentThirdPartyLinkId
		{
			get;
			set;
		}

		/// <summary>
		/// Expected object type code of the document; 0 means no expected code, so the type check
		/// in Document is skipped and the Edit and View branches fall back to m_BaseDocumentType.
		/// </summary>
		protected long m_nDocumentOBTP
		{
			get;
			set;
		}

		/// <summary>
		/// Fallback document type for Document when m_nDocumentOBTP is 0;
		/// DeleteObjectFromListCommandExecute also compares it with RTrust.
		/// </summary>
		protected Type m_BaseDocumentType
		{
			get;
			set;
		}

		protected string m_sTemplateNumberBankParamConstantName
		{
			get;
			set;
		}

		protected string m_sDocumentOwnerOsStyle
		{
			get;
			set;
		}

		protected string m_sAgreementOsStyle
		{
			get;
			set;
		}

		protected string m_sThirdPartyOsStyle
		{
			get;
			set;
		}

		/// <summary>
		/// ID returned by the last typical operation, written by OperationFinishedHandler; 0 means
		/// nothing was chosen and the add handlers then add nothing.
		/// </summary>
		protected decimal SelectedObjectID
		{
			get;
			set;
		}

        /// <summary>
        /// Accumulates errors across OnValidate calls; GetValidationErrors returns this same
        /// instance.
        /// </summary>
        protected RErrorCollection m_ValidationErrors = new RErrorCollection();

		protected TypicalRestricitonCategory DocumentTypicalRestrictionCategory
		{
			get;
			set;
		}

		/// <summary>
		/// The system collection is fetched once and cached, but the Where filter is deferred, so
		/// each enumeration re-reads DocumentTypicalRestrictionCategory and keeps only active
		/// restrictions of that category.
		/// </summary>
		public IEnumerable<ITypicalRestriction> DocumentTypicalRestrictions
		{
			get
			{
				if (m_TypicalRestrictionCollection == null)
				{
					m_TypicalRestrictionCollection = REnvironment.Current.SystemPreferences.TypicalRestrictionCollection;
				}

				return m_TypicalRestrictionCollection.Where(r => r.LimitCategory == DocumentTypicalRestrictionCategory && r.State == TypicalRestrictionState.Active);
			}
		}      

		/// <summary>
		/// IsEnabled and IsReadOnly mirror IsCanEditObject for binding; IsReadOnly is copied into
		/// each ThirdPartyViewModel when the row is built, so existing rows keep the value they
		/// were built with.
		/// </summary>
		public bool IsEnabled
		{
			get
			{
				return IsCanEditObject;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return !IsCanEditObject;
			}
		}

        protected IThirdPartyRightsActivity PhaseActivity
        {
            get
            {
                return this.Activity as IThirdPartyRightsActivity;
            }
        }

		public RDocument<T> Document
		{
			get
			{
                // Resolution order: a single operation document in the script state comes first,
                // then a document already held by the activity, then a factory object built from
                // m_nDocumentOBTP or m_BaseDocumentType with PhaseActivity.DocumentId. In a mode
                // none of the reached branches handles, nothing is assigned, null is returned and
                // the lookup runs again on the next read.
                if (m_Document == null)
                {
                    //Работа в категории операционных документов
                    if (ScriptState.OperationDocuments.Count == 1)
                    {
						// The operation document must be an IDraftOperationDocument for this cast;
						// its primary object ID and type code identify the document.
						decimal nDocumentID = ((Business.BankOperation.IDraftOperationDocument)ScriptState.OperationDocuments[0]).PrimaryObjectID;
					   	long nOBTP = ScriptState.OperationDocuments[0].PrimaryObjectTypeID;

                        // A non-zero m_nDocumentOBTP demands the same type code: with 100 expected
                        // and 200 found this throws, while an expected 0 accepts any code.
                        if (nOBTP != m_nDocumentOBTP && m_nDocumentOBTP != 0)
						   	throw new RGeneralException("Неверный тип объекта в основном элементе (" + nOBTP + ")");
						   
					    if (EditMode == ViewModelEditMode.Edit)
					    {
						   // Edit mode builds a fresh object and loads it by ID, while View mode
						   // asks the factory for the object by ID and type code.
						   m_Document = RBusinessObjectFactory.Current.CreateObject(nOBTP) as RDocument<T>;
						   m_Document.ID = nDocumentID;
						   m_Document.Load();
                        }
                        else if (EditMode == ViewModelEditMode.View)
						   m_Document = RBusinessObjectFactory.Current.GetObject(nDocumentID, nOBTP) as RDocument<T>;
						   
						   
						// Writes the ID back so the activity holds the operation document's ID;
						// this runs even when neither the Edit nor the View branch created a
						// document.
						PhaseActivity.DocumentId = nDocumentID;
					}
					else if (PhaseActivity.Document != null)
						m_Document = PhaseActivity.Document as RDocument<T>;
				    else if (EditMode == ViewModelEditMode.Edit)
					{
						if (m_nDocumentOBTP != 0)
							m_Document = RBusinessObjectFactory.Current.CreateObject(m_nDocumentOBTP) as RDocument<T>;
						else if (m_BaseDocumentType != null)
							m_Document = RBusinessObjectFactory.Current.CreateObject(m_BaseDocumentType) as RDocument<T>;
                        else
							throw new RGeneralException("Неопределенный тип объекта");
							
						// PhaseActivity.DocumentId must hold a value here; the document is then
						// loaded from storage.
						m_Document.ID = PhaseActivity.DocumentId.Value;
						m_Document.Load();
                    }
                    else if (EditMode == ViewModelEditMode.View)
                    {
						if (m_nDocumentOBTP != 0)
							m_Document = RBusinessObjectFactory.Current.GetObject(PhaseActivity.DocumentId.Value, m_nDocumentOBTP) as RDocument<T>;
						else if (m_BaseDocumentType != null)
						{
							// With no type code, View mode only creates an empty object of the
							// base type carrying the ID and marks it New instead of loading it.
							m_Document = RBusinessObjectFactory.Current.CreateObject(m_BaseDocumentType) as RDocument<T>;
							m_Document.ID = PhaseActivity.DocumentId.Value;
							m_Document.New = true;
						}
                        else
							throw new RGeneralException("Неопределенный тип объекта");
					}
				}

                return m_Document;
            }

			protected set
			{
				m_Document = value;
			}
		}

		[RValidateProperty]
		public IClient DocumentOwner
		{
			get
			{
				return Document.Owner as IClient;
			}

			set
			{
                // The owner's ID is passed to the agreement operations, so changing the owner
                // clears the agreement rows. Reading AgreementList here first performs its lazy
                // load if that has not happened, so the cleared list is not refilled from the
                // document later.
                Document.Owner = value;

                AgreementList.Clear();

                RaisePropertyChanged(() => DocumentOwner);
                RaisePropertyChanged(() => IsDocumentOwnerChosen);
				RaisePropertyChanged(() => AgreementGridToolBarItems);
				RaisePropertyChanged(() => ThirdPartyGridToolBarItems);
				RaisePropertyChanged(() => AgreementList);
			}
		}

		public string DocumentStateName
		{
			get
			{
                return Document.State.Name;
			}
		}       

        public bool IsDocumentOwnerChosen
        {
            get
            {
                return DocumentOwner != null;
            }
        }

		public bool IsNotaryDocument
		{
			get
			{
				// Compares the flag value at position 2 of Document.Flags with "N".
				return Document.Flags.ByteGet(2) == "N";
			}
		}

		public DateTime? NotaryDate
		{
			get
			{
				return Document.DateNotaryRegistration;
			}
			set
			{
				Document.DateNotaryRegistration = value;
				RaisePropertyChanged(() => NotaryDate);
			}
		}

		private bool isFormEnabled;
		/// <summary>
		/// The add handlers set this back to true when their operation ends.
		/// </summary>
		public bool IsFormEnabled
		{
			get
			{
				return isFormEnabled;
			}
			set
			{
				isFormEnabled = value;
				RaisePropertyChanged(() => IsFormEnabled);
			}
		}

		private bool documentOwnerToggleButtonChecked;
		public bool DocumentOwnerToggleButtonChecked
		{
			get
			{
				return documentOwnerToggleButtonChecked;
			}
			set
			{
				documentOwnerToggleButtonChecked = value;
				RaisePropertyChanged(() => DocumentOwnerToggleButtonChecked);
			}
		}

		private ICommand deleteObjectFromListCommand;
		public ICommand DeleteObjectFromListCommand
		{
			get
			{
				if (deleteObjectFromListCommand == null)
				{
					// The command parameter chooses which list to edit, "agree" or "client",
					// matching the parameters the toolbar items pass.
					deleteObjectFromListCommand = new RDelegateCommand((param) => DeleteObjectFromListCommandExecute(param),
						(param) => DeleteObjectFromListCommandCanExecute(param));
				}

				return deleteObjectFromListCommand;
			}
		}

        public bool IsServiceActivityMode { get; set; }

        #endregion


        /// <summary>
        /// Rebuilt on every read from the type tree, keeping only the natural and legal client
        /// types, keyed by their ID cast to RObjectStandardTypes; a type absent from the tree
        /// simply has no entry.
        /// </summary>
        public IDictionary<RObjectStandardTypes, string> OwnerTypes
        {
            get
            {
                return TypeManager.RTypePull.BusinessTypeRoot.AllChildrenTypes.Where(
                    type => type.ID == (decimal)RObjectStandardTypes.NaturalClient ||
                            type.ID == (decimal)RObjectStandardTypes.LegalClient
                ).ToDictionary(
                    type => (RObjectStandardTypes)type.ID,
                    type => type.Name
                );
            }
        }

        /// <summary>
        /// Defaults to natural client; the value at the moment a command runs selects the owner and
        /// agreement operations and their parameter lists.
        /// </summary>
        private RObjectStandardTypes m_OwnerType = RObjectStandardTypes.NaturalClient;

        public RObjectStandardTypes OwnerType
        {
            get
            {
                return m_OwnerType;
            }

            set
            {
                m_OwnerType = value;
                RaisePropertyChanged(() => OwnerType);
            }
        }

        /// <summary>
        /// Возвращает коллекцию ошибок проверки документа
        /// </summary>
        public IErrorCollection GetValidationErrors()
        {
            return m_ValidationErrors;
        }

        #region Operation 1194 or 144

        #region AddDocumentOwnerCommand

        private RDelegateCommand m_AddDocumentOwnerCommand;
        public ICommand AddDocumentOwnerCommand
        {
            get
            {
                if (m_AddDocumentOwnerCommand == null)
                {
                    m_AddDocumentOwnerCommand = new RDelegateCommand(() => AddDocumentOwnerCommandExecute(),
                        () => AddDocumentOwnerCommandCanExecute());
                }

                return m_AddDocumentOwnerCommand;
            }
        }

        private void AddDocumentOwnerCommandExecute()
        {
            // AddDocumentOwnerHandler completes the work once the selection operation ends.
            RunOperation(SetOwnerTypicalOperation, SetOwnerTypicalOperationParameterList, AddDocumentOwnerHandler);
        }

        protected virtual bool AddDocumentOwnerCommandCanExecute()
        {
            // Available only while editing or creating, and only when the activity did not supply
            // an owner.
            return (IsEditObject || IsNewObject) && PhaseActivity.Owner == null;
        }

        private void AddDocumentOwnerHandler(IActivity sender)
        {
            OperationFinishedHandler(sender);

            // Zero means the operation returned no object, so the owner stays unchanged.
            if (SelectedObjectID != 0)
            {
                IClient owner = null;
                // OwnerType is read when the operation ends, so it decides whether the chosen ID
                // is loaded as a natural or a legal client.
                if (OwnerType == RObjectStandardTypes.NaturalClient)
                {
                    owner = RBusinessObjectFactory.Current.GetObject(SelectedObjectID, RObjectStandardTypes.NaturalClient) as IClient;
                }
                else
                {
                    owner = RBusinessObjectFactory.Current.GetObject(SelectedObjectID, RObjectStandardTypes.LegalClient) as IClient;
                }

                _addDocumentOwnerHandler(owner);
            }

            // The busy state is cleared whether or not an object was chosen.
            IsFormEnabled = true;
            IsLongAction = false;
        }

        /// <summary>
        /// Goes through the DocumentOwner setter, so the agreement rows are cleared and the bound
        /// views are notified.
        /// </summary>
        protected void _addDocumentOwnerHandler(IClient owner)
        {
            DocumentOwner = owner;
        }

        #endregion AddDocumentOwnerCommand

        #region ViewClientCommand

        private ICommand _ViewClientCommand;
        public ICommand ViewClientCommand
        {
            get
            {
                if (_ViewClientCommand == null)
                {
                    _ViewClientCommand = new RDelegateCommand((obj) => ViewClientCommandExecute(obj),
                        (obj) => ViewClientCommandCanExecute(obj));
                }

                return _ViewClientCommand;
            }
        }

        /// <summary>
        /// The base implementation does nothing; a derived screen can override it to act on the
        /// client passed as the command parameter.
        /// </summary>
        protected virtual void ViewClientCommandExecute(object obj)
        {

        }

        protected virtual bool ViewClientCommandCanExecute(object obj)
        {
            return obj != null;
        }

        #endregion ViewClientCommand

        #region Agreements

        private IBaseAgree m_SelectedAgreement;
        public IBaseAgree SelectedAgreement
        {
            get
            {
                return m_SelectedAgreement;
            }
            set
            {
                // Null is ignored. A duplicate ID updates the selected agreement but adds no row
                // and raises no list events; for example, with rows for IDs 5 and 7, setting an
                // agreement with ID 7 leaves two rows.
                if (value != null)
                {
                    m_SelectedAgreement = value;
                    if (m_AgreementList.Count(agreeVM => agreeVM.ThirdPartyAgreement.ID == m_SelectedAgreement.ID) == 0)
                    {
                        m_AgreementList.Add(new ThirdPartyAgreementViewModel(m_SelectedAgreement));
                        OnAgreementListChanged();
                        RaisePropertyChanged(() => AgreementList);
                    }
                }
            }
        }

        public ObservableCollectionWithViewFactory<ThirdPartyAgreementViewModel> AgreementList
        {
            get
            {
                if (m_bAgreementsFirstLoad)
                {
                    // Each document agreement is cast to RBaseAgree to build its row, and the flag
                    // is cleared so the copy happens once.
                    var agreementViewModels = Document.AgreementList.Select(agr => new ThirdPartyAgreementViewModel((RBaseAgree)agr));
                    m_AgreementList.AddRange(agreementViewModels);
                    m_bAgreementsFirstLoad = false;
                }
                return m_AgreementList;
            }
            set
            {
                // Replacing the collection raises AgreementListChanged but no PropertyChanged and
                // leaves the first-load flag as it is, so the new collection is returned
                // unchanged.
                m_AgreementList = value;
                OnAgreementListChanged();
            }
        }

        private IList m_SelectedOnViewAgreements;
        public IList SelectedOnViewAgreements
        {
            // The view writes the selection and only derived classes read it; the getter creates
            // an empty list so Count checks work before the view supplies one.
            protected get
            {
                if (m_SelectedOnViewAgreements == null)
                {
                    m_SelectedOnViewAgreements = new List<ThirdPartyAgreementViewModel>();
                }

                return m_SelectedOnViewAgreements;
            }
            set
            {
                m_SelectedOnViewAgreements = value;
                // AgreementSelectionChanged is raised before the property change notification.
                if (AgreementSelectionChanged != null)
                {
                    AgreementSelectionChanged.Invoke(this, new EventArgs());
                }
                RaisePropertyChanged(() => SelectedOnViewAgreements);
            }
        }

        public IBaseAgree SelectedOnViewAgreement
        {
            get
            {
                // Returns the agreement of the first selected row, or null when nothing is
                // selected.
                if (SelectedOnViewAgreements.Count > 0)
                {
                    return ((ThirdPartyAgreementViewModel)SelectedOnViewAgreements[0]).ThirdPartyAgreement;
                }
                return null;
            }
        }

		public ObservableCollection<object> AgreementGridToolBarItems
		{
			get
			{
				return OnGetAgreementGridToolBarItems();
			}
		}

		#endregion

		#region AddAgreementCommand

		private RDelegateCommand m_AddAgreementCommand;
		public ICommand AddAgreementCommand
		{
			get
			{
				if (m_AddAgreementCommand == null)
				{
					m_AddAgreementCommand = new RDelegateCommand(() => AddAgreementCommandExecute(),
						() => AddAgreementCommandCanExecute());
				}

				return m_AddAgreementCommand;
			}
		}

        private void AddAgreementCommandExecute()
		{
            // AddAgreementHandler adds the chosen agreement after the operation ends; if OwnerType
            // has no matching operation, the operation is null and RunOperation does nothing.
            RunOperation(SetAgreementTypicalOperation, SetAgreementTypicalOperationParameterList, AddAgreementHandler);
		}

        protected virtual bool AddAgreementCommandCanExecute()
		{
			return IsEditObject || IsNewObject;
		}

        /// <summary>
        /// Legal owners use the operation loaded as object 1641 and natural owners the one loaded
        /// as 1615, unless a Redefine method replaced them; any other OwnerType yields null.
        /// </summary>
        public ITypicalOperation SetAgreementTypicalOperation
        {
            get
            {
                if (OwnerType == RObjectStandardTypes.LegalClient)
                {
                    return m_SetLegalAgreementTypicalOperation;
                }
                else if (OwnerType == RObjectStandardTypes.NaturalClient)
                {
                    return m_SetNaturalAgreement1615TypicalOperation;
                }
                else
                {
                    return null;
                }
            }
        }

		/// <summary>
		/// Virtual so derived screens can supply their own parameters; any type other than legal
		/// client gets the 1615 list. Both builders read DocumentOwner.ID, so an owner must be set
		/// before they are called.
		/// </summary>
		protected virtual RNamedNullableValueListBase OnGetAgreementTypicalOperationParametersList()
		{
            if (OwnerType == RObjectStandardTypes.LegalClient)
            {
				return _getOperation1641Parameters();
			}
			else
			{
				return _getOperation1615Parameters();
			}
		}

		private RNamedNullableValueListBase _getOperation1194Parameters()
		{
			return new RNamedNullableValueList
			{
				new RNamedNullableValue("ClientList", new NumberWrapper(DocumentOwner.ID)),
				new RNamedNullableValue("autosearch", new StringWrapper("N")),
			};
		}

		private RNamedNullableValueListBase _getOperation1615Parameters()
		{
			// Passes the owner ID as PersonID together with fixed flags for the filter, for
			// keeping the set parameters and for object selection.
			return new RNamedNullableValueList
			{
				new RNamedNullableValue("PersonID", new NumberWrapper(DocumentOwner.ID)),
				new RNamedNullableValue("ПоказыватьФильтр", new NumberWrapper(0)),
				new RNamedNullableValue("НеМенятьУстановленныеПараметры", new NumberWrapper(1)),
				new RNamedNullableValue("ВыбиратьОбъект", new NumberWrapper(1))
			};
		}

		private RNamedNullableValueListBase _getOperation1641Parameters()
		{
			// Passes the owner ID, hides the filter, fixes the product category parameter at 11
			// and asks for object selection.
			return new RNamedNullableValueList
			{
				new RNamedNullableValue("ИдВладельца", new NumberWrapper(DocumentOwner.ID)),
				new RNamedNullableValue("ПоказыватьФильтр", new NumberWrapper(0)),
				new RNamedNullableValue("КатегорияПродукта", new NumberWrapper(11)),
				new RNamedNullableValue("ВыбиратьОбъект", new NumberWrapper(1))
			};
		}

		public RNamedNullableValueListBase SetAgreementTypicalOperationParameterList
		{
			get
			{
				return OnGetAgreementTypicalOperationParametersList();
			}
		}

		private void AddAgreementHandler(IActivity sender)
		{
            OperationFinishedHandler(sender);

            if (SelectedObjectID != 0)
            {
                // Loads the agreement by the returned ID through ThirdPartyRightsHelper; the link
                // permission check in _addAgreementHandler then decides whether it becomes a row.
                IBaseAgree agree = ThirdPartyRightsHelper.GetAgreement(SelectedObjectID);
                _addAgreementHandler(agree);
            }

            IsFormEnabled = true;
            IsLongAction = false;
		}        

        protected virtual void _addAgreementHandler(IBaseAgree agree, bool bSetOwner = false)
		{
            // When bSetOwner is true, the agreement's own owner replaces the document owner first
            // if it differs. That setter clears AgreementList, so it runs only when the owner
            // actually changes.
            if (bSetOwner && !object.Equals(Document.Owner, agree.Owner))
            {
                _addDocumentOwnerHandler(agree.Owner);
            }

			// Only an allowed link adds the agreement; a denial or a failed check has already
			// shown its message.
			bool bLinkIsMade = _checkAgreeLinkPermission(agree, m_nDocumentAgreeLinkId, Document.DocumentAgreePairId);
            if (bLinkIsMade)
            {
				SelectedAgreement = agree;
            }
		}

		protected bool _checkAgreeLinkPermission(IBaseAgree agreeToCheck, decimal nTypicalLinkId, decimal nPairId)
		{
			bool bLinkIsMade = false;

			// All four inputs are set on the shared checker before Execute, so no value from an
			// earlier call carries over.
			m_CheckLinkPermission.OwnerID = agreeToCheck.ID;
			m_CheckLinkPermission.OwnerTypeID = agreeToCheck.TypeID;
			m_CheckLinkPermission.TypicalLinkPairID = nPairId;
			m_CheckLinkPermission.TypicalLinkID = nTypicalLinkId;
			m_CheckLinkPermission.Execute();

			// Result 0 allows the link, 1 means the agreement's owner forbids creating this
			// document type and -1 means the check failed; the last two show a message naming the
			// document type and the agreement ID. Any other result returns false with no message.
			switch ((int)m_CheckLinkPermission.Result)
			{
				case 0:
					bLinkIsMade = true;
					break;
				case 1:
					MessageBox.Show(string.Format("Заведение документа {0} по договору с ИД={1} запрещено его владельцем", TypeManager.RTypePull.GetTypeDeclaration(Document.TypeID).Name, agreeToCheck.ID),
									"Сообщение", MessageBoxServiceButton.Ok, MessageBoxServiceImage.Information);
					break;
				case -1:
					MessageBox.Show(string.Format("Ошибка при проверке возможности создания документа {0} по договору с ИД={1}", TypeManager.RTypePull.GetTypeDeclaration(Document.TypeID).Name, agreeToCheck.ID),
									"Сообщение", MessageBoxServiceButton.Ok, MessageBoxServiceImage.Information);
					break;
			}

			return bLinkIsMade;
		}

		#endregion		     

		#region SetOwnerTypicalOperation

		public ITypicalOperation SetOwnerTypicalOperation
		{
			get
			{
				if (OwnerType == RObjectStandardTypes.LegalClient)
				{
					return m_SetLegalOwnerTypicalOperation;
				}
				else if (OwnerType == RObjectStandardTypes.NaturalClient)
				{
					return m_SetNaturalOwnerTypicalOperation;
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Built fresh on each read, which matters because RunOperation appends its SelectObject
		/// entry to the list it gets. Legal clients get only the select-object flag, natural
		/// clients get the client type as the enum's integer in string form plus autosearch "N",
		/// and other types get null, which RunOperation replaces with an empty list.
		/// </summary>
		public RNamedNullableValueListBase SetOwnerTypicalOperationParameterList
		{
			get
			{
                if (OwnerType == RObjectStandardTypes.LegalClient)
                {
					return new RNamedNullableValueList
					{
                        new RNamedNullableValue("ВыбиратьОбъект", new NumberWrapper("1"))
					};
				}
				else if (OwnerType == RObjectStandardTypes.NaturalClient)
				{
					return new RNamedNullableValueList
					{
						new RNamedNullableValue("ТипКлиента", new StringWrapper(((int)RObjectStandardTypes.NaturalClient).ToString())),
						new RNamedNullableValue("autosearch", new StringWrapper("N"))
					};
				}
				else
				{
					return null;
				}
			}
		}

		#endregion

		#region SetThirdPartyTypicalOperation

		private ITypicalOperation m_SetThirdPartyTypicalOperation;
		public ITypicalOperation SetThirdPartyTypicalOperation
		{
			get
			{
				// Fetched by system name on first use, unless
				// RedefineSetNaturalThirdPartyOperation stored an operation first.
				if (m_SetThirdPartyTypicalOperation == null)
				{
                    m_SetThirdPartyTypicalOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.SetNaturalClient);
				}

				return m_SetThirdPartyTypicalOperation;
			}
		}

		public RNamedNullableValueListBase SetThirdPartyTypicalOperationParameterList
		{
			get
			{
				// The client list value is the owner ID prefixed with "~!", so owner 42 gives
				// "~!42"; DocumentOwner must be set.
				return new RNamedNullableValueList
				{
					new RNamedNullableValue("ТипКлиента", new StringWrapper(((int)RObjectStandardTypes.NaturalClient).ToString())),
					new RNamedNullableValue("clientlist", new StringWrapper(string.Format("~!{0}", DocumentOwner.ID))),
					new RNamedNullableValue("autosearch", new StringWrapper("N"))
				};
			}
		}

		#endregion

        #region ThirdPartyList

        private INatural m_SelectedThirdParty;
        public INatural SelectedThirdParty
        {
            get
            {
                return m_SelectedThirdParty;
            }
            set
            {
                m_SelectedThirdParty = value;
                // Rows are matched by ID only; a new row gets the document's current DCTP and
                // IsReadOnly values.
                if (m_ThirdPartyList.Count(client => client.ThirdParty.ID == m_SelectedThirdParty.ID) == 0)
                {
                    m_ThirdPartyList.Add(new ThirdPartyViewModel(m_SelectedThirdParty, Document.DCTP, IsReadOnly));
                    OnThirdPartyListChanged();
                    RaisePropertyChanged(() => ThirdPartyList);
                }
            }
        }

        public ObservableCollectionWithViewFactory<ThirdPartyViewModel> ThirdPartyList
        {
            get
            {
                if (m_bThirdPartyListFirstLoad)
                {
                    IEnumerable<ThirdPartyViewModel> thirdParties;
                    // The first read wraps each document third party in a row with the current
                    // DCTP and read-only flag.
                    IList<INatural> thirdPartyList = Document.ThirdPartyList;                    
                    thirdParties = thirdPartyList.Select(thp => new ThirdPartyViewModel(thp, Document.DCTP, IsReadOnly));
                    m_ThirdPartyList.AddRange(thirdParties);
                    m_bThirdPartyListFirstLoad = false;
                }
                return m_ThirdPartyList;
            }
        }

        private ThirdPartyViewModel m_SelectedOnViewThirdParty;
        public ThirdPartyViewModel SelectedOnViewThirdParty
        {
            get
            {
                return m_SelectedOnViewThirdParty;
            }
            set
            {
                m_SelectedOnViewThirdParty = value;
                // The SelectedOnViewThirdParties getter never returns null, so the multi-selection
                // list is replaced by this single item, or emptied when value is null, before the
                // hook and the notifications run.
                if (SelectedOnViewThirdParties != null)
                {
                    SelectedOnViewThirdParties.Clear();
                    if (value != null)
                    {
                        SelectedOnViewThirdParties.Add(value);
                    }                  
                }
                OnSelectedOnViewThirdPartyChanged();
                RaisePropertyChanged(() => SelectedOnViewThirdParty);
                RaisePropertyChanged(() => SelectedOnViewThirdParties);
            }
        }

        private IList m_SelectedOnViewThirdParties;
        public IList SelectedOnViewThirdParties
        {
            get
            {
                if (m_SelectedOnViewThirdParties == null)
                {
                    m_SelectedOnViewThirdParties = new List<ThirdPartyViewModel>();
                }

                return m_SelectedOnViewThirdParties;
            }
            set
            {
                m_SelectedOnViewThirdParties = value;
                RaisePropertyChanged(() => SelectedOnViewThirdParties);
            }
        }

		public ObservableCollection<object> ThirdPartyGridToolBarItems
		{
			get
			{
				return OnGetThirdPartyGridToolBarItems();
			}
		}
		#endregion
        
		/// <summary>
		/// Built once and cached; the delete item passes "client" so
		/// DeleteObjectFromListCommandExecute edits the third-party list.
		/// </summary>
		protected virtual ObservableCollection<object> OnGetThirdPartyGridToolBarItems()
		{
			if (m_ThirdPartyGridToolbarItems == null)
			{
				m_ThirdPartyGridToolbarItems = new ObservableCollection<object>
				{ 
				    new RViewModelMenuItem { Icon = Images.Plus32X32BitmapImage, Header = "Добавить", 
				    	             ToolTip = "Добавить", ItemCommand = AddThirdPartyCommand }, 
				    new RViewModelMenuItem { Icon = Images.Delete32X32BitmapImage, Header = "Удалить", 
				    	             ToolTip = "Удалить", ItemCommand = DeleteObjectFromListCommand,
                                     ItemCommandParameter="client"},
				};
			}

			return m_ThirdPartyGridToolbarItems;
		}

        #region AddThirdPartyCommand

        private RDelegateCommand m_AddThirdPartyCommand;
        public ICommand AddThirdPartyCommand
        {
            get
            {
                if (m_AddThirdPartyCommand == null)
                {
                    m_AddThirdPartyCommand = new RDelegateCommand(() => AddThirdPartyCommandExecute(),
                        () => AddThirdPartyCommandCanExecute());
                }

                return m_AddThirdPartyCommand;
            }
        }

        private void AddThirdPartyCommandExecute()
        {
			OnAddThirdPartyCommandExecute();
        }
        
		/// <summary>
		/// Virtual so a derived screen can replace the third-party selection flow.
		/// </summary>
		protected virtual void OnAddThirdPartyCommandExecute()
		{
			RunOperation(SetThirdPartyTypicalOperation, SetThirdPartyTypicalOperationParameterList, AddThirdPartyHandler);
		}

        protected virtual bool AddThirdPartyCommandCanExecute()
        {
            return IsEditObject || IsNewObject;
        }

        private void AddThirdPartyHandler(IActivity sender)
        {
            OperationFinishedHandler(sender);
            
            if (SelectedObjectID != 0)
            {
                // Loads the chosen person through ThirdPartyRightsHelper and adds it through
                // SelectedThirdParty, which skips IDs already listed.
                INatural thirdParty = ThirdPartyRightsHelper.GetThirdParty(SelectedObjectID);

                _addThirdPartyHandler(thirdParty);
            }

            IsFormEnabled = true;
            IsLongAction = false;
        }

        protected void _addThirdPartyHandler(INatural thirdParty)
        {
            SelectedThirdParty = thirdParty;
        }

        #endregion AddThirdPartyCommand				
        
		#region Events

		/// <summary>
		/// These events are protected, so only derived classes can subscribe; they are raised by
		/// the selection setter and by the list change helpers.
		/// </summary>
		protected event EventHandler AgreementSelectionChanged;

		protected event EventHandler ThirdPartyListChanged;

		protected event EventHandler AgreementListChanged;

        #endregion
        
        #region OnSelectedOnViewThirdPartyChanged
        /// <summary>
        /// Hook called after the single third-party selection changes; empty here.
        /// </summary>
        protected virtual void OnSelectedOnViewThirdPartyChanged()
        {
        }
        #endregion

        #region AttachedFiles
        public ROwnerFileObjectCollection AttachedFiles
        {
            get
            {
                return Document.AttachedFiles;
            }
        }        
        #endregion AttachedFiles

        /// <summary>
        /// Resolved from the service locator on first use and cached.
        /// </summary>
        protected IMessageBoxService MessageBox
        {
            get
            {
                if (messageBox == null)
                {
                    messageBox = ServiceLocator.Instance.Resolve<IMessageBoxService>();
                }

                return messageBox;
            }
        }

        protected void RunOperation(ITypicalOperation typicalOperation, RNamedNullableValueListBase operationParameters, Action<IActivity> handler)
        {
            if (typicalOperation != null)
            {
                // A null parameter list becomes an empty one; otherwise the caller's own list
                // receives the SelectObject entry, so a list reused across runs would gain one
                // entry per run.
                RNamedNullableValueListBase parameters = operationParameters ?? new RNamedNullableValueList();
                parameters.Add(new RNamedNullableValue("SelectObject", new BoolWrapper(true)));

                IOperationEngineActivity operationActivity = ServiceLocator.Instance.Resolve<IOperationEngineActivity>();
                // The handler runs when the operation activity terminates and must call
                // OperationFinishedHandler to read the result.
                operationActivity.Terminated += new TerminateEventHandler(handler);

                // The screen stays busy until the handler clears IsLongAction; when
                // typicalOperation is null nothing starts, nothing turns busy and no handler runs.
                IsLongAction = true;
                LongActionText = "Выбор клиента...";
                operationActivity.Start(typicalOperation, parameters);
            }
        }

        protected void OperationFinishedHandler(IActivity sender)
        {
            sender.Terminated -= OperationFinishedHandler;

            // The activity result must hold an IBankOperationResult. A null value means nothing
            // was selected and gives 0; otherwise the value is converted, so an integer 57 or the
            // string "57" becomes 57m.
            IBankOperationResult result = (IBankOperationResult)sender.Result.ResultObject;
            if (result.Value == null)
            {
                SelectedObjectID = 0;
                return;
            }

            SelectedObjectID = Convert.ToDecimal(result.Value);
        }

        #endregion

        public ThirdPartyRightsDocumentViewModel(IActivity activity)
			: base(activity)
		{
			// The agreement selection operations are loaded from the factory by the numeric object
			// IDs 1194, 1615 and 1641, and the owner operations by system name; the Redefine
			// methods can replace them after construction.
			m_SetNaturalAgreement1194TypicalOperation = RBusinessObjectFactory.Current.GetObject(1194, typeof(QUARATOR.Business.TypeManager.ITypicalOperation)) as QUARATOR.Business.TypeManager.ITypicalOperation;
			m_SetNaturalAgreement1615TypicalOperation = RBusinessObjectFactory.Current.GetObject(1615, typeof(QUARATOR.Business.TypeManager.ITypicalOperation)) as QUARATOR.Business.TypeManager.ITypicalOperation;
			m_SetLegalAgreementTypicalOperation = RBusinessObjectFactory.Current.GetObject(1641, typeof(QUARATOR.Business.TypeManager.ITypicalOperation)) as QUARATOR.Business.TypeManager.ITypicalOperation;

			m_SetNaturalOwnerTypicalOperation = RTypicalOperation.GetOperation(TypicalOperationSystemName.SetNaturalClient);
			m_SetLegalOwnerTypicalOperation = RTypicalOperation.GetOperation(TypicalOperationSystemName.SetLegalClient);

			m_sTemplateNumberBankParamConstantName = "DOVER_NUM";

			// EditMode is taken from the activity, so the activity must implement
			// IThirdPartyRightsActivity or PhaseActivity is null here.
			EditMode = PhaseActivity.WorkingMode;
		}

        protected virtual void OnCreateDocument()
        {
			// Assigns the activity's owner straight to the document, bypassing the DocumentOwner
			// setter, so agreement rows are not cleared and no notifications are raised.
			if (EditMode == ViewModelEditMode.Create && PhaseActivity.Owner != null)
				Document.Owner = PhaseActivity.Owner;
		}

        protected virtual void AddAgreementsFromList(List<IBaseAgree> agreeList, bool bSetOwner = false)
        {
            if (agreeList != null)
            {
                foreach (IBaseAgree agree in agreeList)
                {
                    // A mismatch throws at that agreement, and agreements earlier in the list stay
                    // added. With bSetOwner true and no document owner, the first agreement's
                    // owner becomes the document owner and later ones must match it; agreements
                    // owned by A, A and B add two rows and then throw on the third.
                    if (Document.Owner != null && !Document.Owner.Equals(agree.Owner))
                        throw new RGeneralException("TEXT", string.Format("Договор ИД={0} не принадлежит владельцу документа", agree.ID));

                    _addAgreementHandler(agree, bSetOwner);
                }
            }
        }

        protected virtual void AddThirdPartiesFromList(List<INatural> thirdPartyList)
        {
            if (thirdPartyList != null)
            {
                foreach (INatural thirdParty in thirdPartyList)
                {
                    // Throws when a listed person equals the document owner; entries before it
                    // stay added.
                    if (Document.Owner != null && Document.Owner.Equals(thirdParty))
                        throw new RGeneralException("TEXT", "Владелец и третьи лица, участвующие в документе, не могут быть одним и тем же лицом");

                    _addThirdPartyHandler(thirdParty);
                }
            }
        }

        public void RedefineSetNaturalThirdPartyOperation(ITypicalOperation operation)
        {
            // One operation replaces both the natural owner selection and the third-party
            // selection.
            m_SetNaturalOwnerTypicalOperation = operation;
            m_SetThirdPartyTypicalOperation = operation;
        }

        public void RedefineSetLegalThirdPartyOperation(ITypicalOperation operation)
        {
            m_SetLegalOwnerTypicalOperation = operation;
        }

        public void RedefineSetNaturalAgreementOperation(ITypicalOperation operation)
        {
            // Both natural agreement fields receive the same operation.
            m_SetNaturalAgreement1194TypicalOperation = operation;            
            m_SetNaturalAgreement1615TypicalOperation = operation;
        }

        public void RedefineSetLegalAgreementOperation(ITypicalOperation operation)
        {
            m_SetLegalAgreementTypicalOperation = operation;
        }

		#region protected&private methods

        /// <summary>
        /// A null parameter is ignored; any other parameter must be a bool.
        /// </summary>
        private void FormEnabledChangedCommandExecute(object param)
		{
			if (param != null)
				IsFormEnabled = (bool)param;
        }

        private void DeleteObjectFromListCommandExecute(object param)
        {
            if (param == null)
            {
                return;
            }
            switch(param.ToString())
            {
                case "agree":
                    // The selection is copied before rows are removed, so the loop does not
                    // enumerate a list that may change as rows leave the grid. Each row is located
                    // with the view-model comparer rather than by reference.
                    if (SelectedOnViewAgreements.Count > 0)
                    {
                        IList<ThirdPartyAgreementViewModel> listedSelectedItems = new List<ThirdPartyAgreementViewModel>();
                        foreach (ThirdPartyAgreementViewModel agreement in SelectedOnViewAgreements) listedSelectedItems.Add(agreement);
                        var comparer = new ThirdPartyAgreementViewModelComparer();
                        foreach (ThirdPartyAgreementViewModel item in listedSelectedItems)
                        {
                            int index = AgreementList.IndexOf(item, comparer);
                            AgreementList.RemoveAt(index);
                        }
                        OnAgreementListChanged();
                    }
                    break;
                case "client":
                    if (SelectedOnViewThirdParties.Count > 0)
                    {
                        IList listedSelectedItems = new List<ThirdPartyViewModel>();
                        foreach (ThirdPartyViewModel tParty in SelectedOnViewThirdParties) listedSelectedItems.Add(tParty);
                        var comparer = new ThirdPartyViewModelComparer();
                        foreach (ThirdPartyViewModel item in listedSelectedItems)
                        {
                            int index = ThirdPartyList.IndexOf((ThirdPartyViewModel)item, comparer);
                            ThirdPartyList.RemoveAt(index);
                            // For a document whose base type is RTrust, removing a third party
                            // also resets Document.DCTP to 0.
                            if (m_BaseDocumentType == typeof(RTrust))
                            {
								Document.DCTP = 0;
                            }
                        }
                        OnThirdPartyListChanged();
                    }
                    break;
            }
        }

		bool DeleteObjectFromListCommandCanExecute(object param)
		{
			if (param == null)
				return false;

			switch (param.ToString())
			{
				case "agree":
					// Deletion needs Edit or Create mode and at least one selected row; an unknown
					// parameter disables the command.
					if (EditMode == ViewModelEditMode.Edit || EditMode == ViewModelEditMode.Create)
					{
						return (SelectedOnViewAgreements.Count > 0);
					}
					return false;
				case "client":
					return (EditMode == ViewModelEditMode.Edit || EditMode == ViewModelEditMode.Create)
						&& (SelectedOnViewThirdParties.Count > 0);
				default:
					return false;
			}
		}

		/// <summary>
		/// A listed agreement with no link under DocumentAgreePairId gets a new link from the
		/// m_nDocumentAgreeLinkId typical link, with the document as source and StartDate now. Then
		/// every link of that pair whose member is no longer listed is flagged Deleted, not
		/// removed. For example, links to A and B with rows B and C add a link to C and flag A.
		/// </summary>
		protected virtual void SaveAgreements()
		{
			foreach (ThirdPartyAgreementViewModel agree in AgreementList)
			{
				if (Document.ObjectLinkCollection.FindLink(Document.DocumentAgreePairId, agree.ThirdPartyAgreement) == null)
				{
					var typicalLink = RTypicalLink.GetTypicalLink(m_nDocumentAgreeLinkId);
                    RObjectLink link = (RObjectLink)typicalLink.GetLink(Document,
                        agree.ThirdPartyAgreement,
						RTypicalLinkMemberState.Source);
					link.StartDate = DateTime.Now;
                    Document.ObjectLinkCollection.Add(link);
				}
			}

			foreach (RObjectLink link in Document.ObjectLinkCollection.Where(link => link.TypicalLinkMember.ID == Document.DocumentAgreePairId))
			{
                if (AgreementList.Count(aVM => aVM.ThirdPartyAgreement.ID == link.Member.ID) == 0)
				{
					link.Deleted = true;
				}
			}
		}

		protected void SaveThirdPartyList()
		{
            foreach (ThirdPartyViewModel thirdParty in ThirdPartyList)
            {
                // The pair ID is looked up for each third party, so different third parties can
                // map to different pairs; new links come from the m_nDocumentThirdPartyLinkId
                // typical link.
                if (Document.ObjectLinkCollection.FindLink(Document.GetDocumentThirdPartyPairID(thirdParty.ThirdParty), thirdParty.ThirdParty) == null)
                {
					var typicalLink = RTypicalLink.GetTypicalLink(m_nDocumentThirdPartyLinkId);
                    RObjectLink link = (RObjectLink)typicalLink.GetLink(Document,
                        thirdParty.ThirdParty,
						RTypicalLinkMemberState.Source);
					link.StartDate = DateTime.Now;
                    Document.ObjectLinkCollection.Add(link);
                }
            }

            // The stale-link sweep joins links against every third-party pair ID. It runs once
            // after all listed third parties are processed.
            var thirdPartyObjectLinkQuery = Document.ObjectLinkCollection.Join(Document.GetDocumentThirdPartyPairIDs(),
				link => link.TypicalLinkMember.ID,
				pairID => pairID,
				(link, pairID) => link);

            foreach (RObjectLink link in thirdPartyObjectLinkQuery)
			{					
				// Unlike the duplicate check in SelectedThirdParty, this check matches both ID and
				// TypeID before keeping a link.
				if (ThirdPartyList.Count(a =>
                    a.ThirdParty.ID == link.Member.ID &&
                    a.ThirdParty.TypeID == link.Member.TypeID) == 0)
				{
					link.Deleted = true;
				}
			}

		}

		// -- Общие методы

        protected void CheckProperty()
        {
        }
        
		/// <summary>
		/// Built once and cached; the delete item passes "agree" so
		/// DeleteObjectFromListCommandExecute edits the agreement list.
		/// </summary>
		protected virtual ObservableCollection<object> OnGetAgreementGridToolBarItems()
		{
			if (m_AgrementGridToolbarItems == null)
			{
				m_AgrementGridToolbarItems = new ObservableCollection<object>
				{ 
				    new RViewModelMenuItem { Icon = Images.Plus32X32BitmapImage, Header = "Добавить", 
				    	             ToolTip = "Добавить", ItemCommand = AddAgreementCommand }, 
				    new RViewModelMenuItem { Icon = Images.Delete32X32BitmapImage, Header = "Удалить", 
				    	             ToolTip = "Удалить", ItemCommand = DeleteObjectFromListCommand,
                                     ItemCommandParameter="agree"},
				};
			}

			return m_AgrementGridToolbarItems;
		}

        /// <summary>
        /// The protected events are raised only when there is a subscriber.
        /// </summary>
        private void OnThirdPartyListChanged()
        {
            if (ThirdPartyListChanged != null)
            {
                ThirdPartyListChanged.Invoke(this, new EventArgs());
            }
        }

        private void OnAgreementListChanged()
        {
            if (AgreementListChanged != null)
            {
                AgreementListChanged.Invoke(this, new EventArgs());
            }
        }

		#endregion protected&private methods

		#region Validation

        protected override void OnValidate()
        {
            // The registration date is compared with today by calendar date, so today passes and
            // tomorrow fails; it must also not fall after the finish date, so a start on the 10th
            // with a finish on the 9th adds an error.
            if (Document.StartDate != null  && Document.StartDate.Value.Date > DateTime.Today)
                m_ValidationErrors.Add(new RGeneralException("TEXT", "Дата регистрации не может быть больше текущей даты"));
            if (Document.StartDate != null && Document.FinishDate != null
                && Document.StartDate.Value.Date > Document.FinishDate.Value.Date)
                m_ValidationErrors.Add(new RGeneralException("TEXT", "Дата регистрации не может быть больше даты окончания действия"));
            // The notary date is compared with the current time, including the time of day.
            if (Document.DateNotaryRegistration != null && Document.DateNotaryRegistration > DateTime.Now)
                m_ValidationErrors.Add(new RGeneralException("TEXT", "Дата нотариальной регистрации не может быть больше текущей даты"));

            // In service activity mode the errors are only collected for GetValidationErrors and
            // are not pushed to the script's error collection. m_ValidationErrors is not cleared
            // here: derived screens clear it before adding their own errors and calling this.
            if (!IsServiceActivityMode)
            {
                ScriptState.ErrorCollection.AddRange(m_ValidationErrors);
            }
            // Base validation runs after these errors are collected.
            base.OnValidate();
        }

		#endregion Validation

		#region IActivity members

		protected override void OnClose()
		{
			// Reading Document here loads or creates it if it was never read, and its ID is handed
			// back to the activity before the base close.
			PhaseActivity.DocumentId = Document.ID;
			base.OnClose();
		}

        /// <summary>
        /// Returns true here; derived screens may override it.
        /// </summary>
        protected virtual bool VirtThirdPartyOSIsEnabled()
        {
            return true;
        }

		#endregion
	}
}
