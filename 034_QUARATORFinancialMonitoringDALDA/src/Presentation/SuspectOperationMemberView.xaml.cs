/*
 * Presents one participant of a suspicious-operation message for editing: the OesMember dependency
 * property holds an ROesMemberBase, and most other properties wrap one of its fields for binding.
 * Getters fall back to an empty string, null or false while no member is set, and setters write
 * into the member and then raise PropertyChanged for the names they affect. Assigning a new
 * member, picking a real client and refreshing client data all raise a change notification with a
 * null name, so bindings re-read every property at once. The client-type dictionary and the two
 * client-search operations are built on first use and cached in fields, while the operation
 * parameter lists are rebuilt on each read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using QUARATOR.Controls.Xaml;
using QUARATOR.Core;
using QUARATOR.FinancialMonitoring.Oes;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.Client;
using QUARATOR.Business.Address;
using QUARATOR.Business.Legal;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Presentation
{
	/// <summary>
	/// Логика взаимодействия для SuspectOperationMemberView.xaml
	/// </summary>
	public partial class SuspectOperationMemberView : RObservableContentControl
	{
		#region Private fields

        /// <summary>
        /// Two entries used by ClientType: ID 8 is paired with the natural-person label and 99 with
        /// the legal-person label, and both the ClientType getter and setter compare against these
        /// same numbers.
        /// </summary>
        private NamedValueCollection m_PossibleClientTypes;
        /// <summary>
        /// Cache behind OesClientTypeList; stays null until the first read fills it.
        /// </summary>
        private IDictionary<OesMemberType, string> m_OesClientTypeList;
        /// <summary>
        /// Created on the first read of RefreshClientDataCommand, so every binding receives the
        /// same command instance.
        /// </summary>
        private ICommand m_RefreshClientDataCommand;

		#endregion
		#region Constructors

        public SuspectOperationMemberView()
        {
            // Filled before InitializeComponent so the list already exists when the markup is
            // loaded.
            m_PossibleClientTypes = new NamedValueCollection
				{
					new NamedValue(8, "Физическое лицо"),
					new NamedValue(99, "Юридическое лицо")
				};

            InitializeComponent();
        }

		#endregion
		#region Properties

        #region MemberIsReadOnly

        /// <summary>
        /// Registered under the name "IsReadOnly" with a default of false; IsCanModifyMember,
        /// IsMemberNameReadOnly and the refresh command's CanExecute all turn editing off when it
        /// is true.
        /// </summary>
        public static readonly DependencyProperty MemberIsReadOnlyProperty = DependencyProperty.Register("IsReadOnly",
			typeof(bool), typeof(SuspectOperationMemberView), new UIPropertyMetadata(false));

		public bool IsReadOnly
		{
			get { return (bool) GetValue(MemberIsReadOnlyProperty); }
			set { SetValue(MemberIsReadOnlyProperty, value); }
		}

		#endregion

		#region OesMember

        /// <summary>
        /// The change callback OnOesMemberChanged raises a blanket notification, so replacing the
        /// member refreshes every wrapper property bound from XAML.
        /// </summary>
        public static readonly DependencyProperty OesMemberProperty = DependencyProperty.Register("OesMember",
            typeof(ROesMemberBase), typeof(SuspectOperationMemberView), new UIPropertyMetadata(OnOesMemberChanged));

		public ROesMemberBase OesMember
        {
			get { return (ROesMemberBase) GetValue(OesMemberProperty); }
			set { SetValue(OesMemberProperty, value); }
		}

        /// <summary>
        /// Wraps the member's H11MPRU field; the getter returns an empty string without a member,
        /// but the setter writes without that check, so it needs a member to be present.
        /// </summary>
        public string MemberSign
        {
            get 
            { 
                if (!IsMemberEmpty)
                {
                    return OesMember.H11MPRU;
                }
                return string.Empty;
            }

            set 
            {
                OesMember.H11MPRU = value;
                RaisePropertyChanged(() => MemberSign);
            }
        }

        /// <summary>
        /// The null test that most getters and setters below use as their guard.
        /// </summary>
        public bool IsMemberEmpty
        {
            get
            {
                return (OesMember == null);
            }
        }

        #endregion

        #region IsNaturalMember && IsLegalMember

        /// <summary>
        /// A missing member and a null IsInnerClient value both read as false.
        /// </summary>
        public bool IsInnerClient
        {
            get { return OesMember == null ? false : OesMember.IsInnerClient.GetValueOrDefault(false); }
        }

        public bool IsNaturalMember
        {
            get { return !IsMemberEmpty && OesMember.IsNaturalMember ; }
        }
        public bool IsLegalMember
        {
            get { return !IsMemberEmpty && OesMember.IsLegalMember; }
        }

        /// <summary>
        /// True only when the member is an ROesUnknownTypeMember, the subtype whose free-text Name
        /// is shown by MemberName instead of a client's name.
        /// </summary>
        public bool IsUnknownTypeMember
        {
            get
            {
                return (OesMember as ROesUnknownTypeMember) != null;
            }
        }
        #endregion

        #region NatueralClient
        /// <summary>
        /// Returns the member's client cast to INatural, or null when there is no member, the
        /// member is not natural, or the client does not implement INatural.
        /// </summary>
        public INatural NaturalClient
        {
            get
            {
                INatural naturalClient = null;
                if (!IsMemberEmpty && IsNaturalMember)
                {
                    naturalClient = OesMember.Client as INatural;
                }
                return naturalClient;
            }
            // Also raises MemberName, because the displayed name is read from the client's
            // FullName.
            private set
            {
                OesMember.Client = value;
                RaisePropertyChanged(() => NaturalClient);
                RaisePropertyChanged(() => MemberName);
            }
        }

        /// <summary>
        /// Unwraps the registered client only from an RHistoricalRegisteredClient; any other
        /// INatural implementation yields null.
        /// </summary>
        public RClient RealNaturalClient
        {
            get 
            {
                if (NaturalClient as RHistoricalRegisteredClient != null)
                {
                    return (NaturalClient as RHistoricalRegisteredClient).Client;
                }
                return null;
            }

            set 
            {
                var realClient = value;
                if (realClient != null)
                {
                    // The member is tied to the chosen client through the ID of that client's cut
                    // of history on the current date, passed to SetHistoryID, and not through an
                    // assignment to OesMember.Client.
                    var actualCutOfHistory = RCutOfHistory.GetObjectCutOfHistoryOnDate(realClient);
                    OesMember.SetHistoryID(actualCutOfHistory.ID);
                    var curOesClientType = SelectedOesClientType;
                    // Only the three legal types are changed, all to NaturalClientFromSchema; for
                    // example LegalClientFromOss becomes NaturalClientFromSchema, while a member
                    // already of NaturalClientFromSchema keeps its type.
                    switch (curOesClientType)
                    {
                        case OesMemberType.LegalClientFromSchema:
                        case OesMemberType.LegalClientFromOss:
                        case OesMemberType.LegalClientFromClientIndividualPart:
                            SelectedOesClientType = OesMemberType.NaturalClientFromSchema;
                            break;
                    }
                }
                else
                {
                    // Clearing the client passes true to SetClientType, the same value the
                    // ClientType setter passes when ID 8 is chosen.
                    OesMember.Client = null;
                    OesMember.SetClientType(true);
                }
                // Оповестим обсервер...
                RaisePropertyChanged(null);
            }            
        }
        #endregion

        #region LegalClient
        /// <summary>
        /// Counterpart of NaturalClient: the member's client cast to ILegal, or null when there is
        /// no member, it is not legal, or the cast fails.
        /// </summary>
        public ILegal LegalClient
        {
            get
            {
                ILegal legalClient = null;
                if (!IsMemberEmpty && IsLegalMember)
                {
                    legalClient = OesMember.Client as ILegal;
                }
                return legalClient;
            }
            private set
            {
                OesMember.Client = value;
                RaisePropertyChanged(() => LegalClient);
                RaisePropertyChanged(() => MemberName);
            }
        }
        /// <summary>
        /// Unwraps the registered legal entity only from an RHistoricalRegisteredLegal; other
        /// ILegal implementations yield null.
        /// </summary>
        public RLegal RealLegalClient
        {
            get
            {
                if (LegalClient as RHistoricalRegisteredLegal !=null )
                {
                    return (LegalClient as RHistoricalRegisteredLegal).Legal;
                }
                return null;
            }

            set
            {
                var realLegal = value;
                if (realLegal != null)
                {
                    // As with the natural client, the member is tied to the legal entity through
                    // the ID of its cut of history on the current date.
                    var actualCutOfHistory = RCutOfHistory.GetObjectCutOfHistoryOnDate(realLegal);
                    OesMember.SetHistoryID(actualCutOfHistory.ID);
                    var curOesClientType = SelectedOesClientType;
                    // NaturalClientFromSchema, LegalClientFromOss and
                    // LegalClientFromClientIndividualPart all become LegalClientFromSchema; for
                    // example a member of NaturalClientFromSchema becomes LegalClientFromSchema,
                    // and any other type is kept.
                    switch (curOesClientType)
                    {
                        case OesMemberType.NaturalClientFromSchema:
                        case OesMemberType.LegalClientFromOss:
                        case OesMemberType.LegalClientFromClientIndividualPart:
                            SelectedOesClientType = OesMemberType.LegalClientFromSchema;
                            break;
                    }
                }
                else
                {
                    OesMember.Client = null;
                    // Clearing the legal entity passes false to SetClientType, the value the
                    // ClientType setter passes for any ID other than 8.
                    OesMember.SetClientType(false);
                }
                // Оповестим обсервер...
                RaisePropertyChanged(null);
            }

        }
        #endregion

        #region OesClientTypeList/PossibleClientTypes/ClientType

        /// <summary>
        /// Built once from the OesMemberType enum by EnumUtility.GetDictionary with false as its
        /// argument, then returned from the cache on later reads.
        /// </summary>
        public IDictionary<OesMemberType, string> OesClientTypeList
        {
            get 
            {
                if (m_OesClientTypeList == null)
                {
                    m_OesClientTypeList = EnumUtility.GetDictionary<OesMemberType>(false);
                }
                return m_OesClientTypeList; 
            }
        }

        /// <summary>
        /// Typed as object for binding; always returns the collection built in the constructor.
        /// </summary>
        public object PossibleClientTypes
        {
            get 
            { 
                return m_PossibleClientTypes; 
            }
        }

		/// <summary>
		/// Maps the member's kind to an ID and returns the first entry with that ID: a natural
		/// member gives 8 and so the natural-person entry, a legal member gives 99. A member that
		/// is neither looks up ID 0, and with no member the lookup is skipped and null is returned.
		/// </summary>
		public object ClientType
		{
			get
			{
                var IDClientType = 0;
				var clientTypes = default(INamedValue[]);
                if (OesMember != null)
                {
                    if (IsNaturalMember)
                    {
                        IDClientType = 8;
                    }
                    else
                    {
                        if (IsLegalMember)
                        {
                            IDClientType = 99;
                        }
                    }
                    clientTypes = m_PossibleClientTypes.FindByID(IDClientType);
                }
				return (clientTypes != null ? clientTypes[0] : null);
			}
			set
			{
				// Ignored entirely unless IsCanModifyMember is true; a value that is not an
				// INamedValue changes nothing but still raises the notifications.
				if (IsCanModifyMember)
				{
					var nammedType = value as INamedValue;
					if (nammedType != null)
					{
						// The current client is dropped before the type changes; SetClientType
						// gets true only for ID 8, so choosing 99 passes false.
						OesMember.Client = null;
                        int IDClientType = Convert.ToInt32(nammedType.Value);
                        OesMember.SetClientType(IDClientType == 8);
					}
                    // Each dependent name is raised because the natural and legal flags, both
                    // client properties and IsInnerClient all derive from the member's type and
                    // client, which the lines above have just changed.
                    RaisePropertyChanged(() => ClientType);
                    RaisePropertyChanged(() => IsNaturalMember);
                    RaisePropertyChanged(() => NaturalClient);
                    RaisePropertyChanged(() => IsLegalMember);
                    RaisePropertyChanged(() => LegalClient);
                    RaisePropertyChanged(() => IsInnerClient);
				}
			}
        }

        /// <summary>
        /// True only when a member exists, that member reports IsCanModifyClient, and the control's
        /// IsReadOnly is false.
        /// </summary>
        public bool IsCanModifyMember
        {
            get 
            {
                bool value = false;
                if (OesMember != null)
                {
                    value = OesMember.IsCanModifyClient;                       
                }
                return value && !IsReadOnly; 
            }
        }
        #endregion

        #region SelectedOesClientType

        /// <summary>
        /// Proxies the member's OesType; without a member it reads default(OesMemberType) and
        /// writes are ignored. The RealNaturalClient and RealLegalClient setters also change the
        /// type through this property.
        /// </summary>
        public OesMemberType SelectedOesClientType
        {
            get { if (!IsMemberEmpty) return OesMember.OesType; else return default(OesMemberType); }
            set
            {
                if (!IsMemberEmpty)
                {
                    OesMember.OesType = value;
                    RaisePropertyChanged(() => SelectedOesClientType);
                }
            }
        }

        /// <summary>
        /// Checked in order: a disabled control gives false, a modifiable member gives true,
        /// otherwise a null DataContext gives false and any other DataContext is read as an
        /// RBaseViewModel, giving true only in Insert edit mode.
        /// </summary>
        public bool IsOesClientTypeListEnabled
        {
            get 
            {
                if (!IsEnabled)
                { 
                    return false; 
                }
                else
                {
                    if (!IsCanModifyMember)
                    {
                        if (DataContext == null)
                        {
                            return false;
                        }
                        else
                        {
                            return (DataContext as RBaseViewModel).EditMode == ViewModelEditMode.Insert;
                        }
                    }
                    return true;
                }                
            }
        }
        #endregion

        #region MemberName
        /// <summary>
        /// Natural and legal members show their client's FullName, or an empty string when no
        /// client is set; any other member is read as an ROesUnknownTypeMember and its Name is
        /// shown.
        /// </summary>
        public string MemberName
        {
            get 
            {
                string name = string.Empty;
                if (!IsMemberEmpty)
                {
                    if (IsNaturalMember || IsLegalMember)
                    {
                        IClient client = OesMember.Client;
                        if (client != null)
                        {
                            name = client.FullName;
                        }
                    }
                    else
                    {
                        name = (OesMember as ROesUnknownTypeMember).Name;
                    }
                }
                return name; 
            }

            // Writes only to unknown-type members and raises no notification; for natural and
            // legal members the name comes from the client and the value is dropped.
            set 
            { 
                if(IsUnknownTypeMember)
                {
                    (OesMember as ROesUnknownTypeMember).Name = value;
                }
            }
        }

        /// <summary>
        /// Read-only unless both the control is editable and the member is of unknown type; for
        /// example IsReadOnly false with an unknown-type member gives false, while a natural member
        /// always gives true.
        /// </summary>
        public bool IsMemberNameReadOnly
        {
            get { return !(!IsReadOnly && (OesMember as ROesUnknownTypeMember) != null );}
        }

        #endregion

        #region AccountNumber

        /// <summary>
        /// Same pattern as the account and bank fields below: an empty string without a member, a
        /// setter that does nothing without a member, and a notification only after a write.
        /// </summary>
        public string AccountNumber
        {
            get 
            { 
                if (OesMember != null)
                {
                    return OesMember.AccountNumber;
                }
                return string.Empty;
            }

            set 
            {
                if (OesMember != null)
                {
                    OesMember.AccountNumber = value;
                    RaisePropertyChanged(() => AccountNumber);
                }  
            }
        }
        #endregion

        #region CorrespondentAccountNumber

        public string CorrespondentAccountNumber
        {
            get
            {
                if (OesMember != null)
                {
                    return OesMember.CorrespondentAccountNumber;
                }
                return string.Empty;
            }

            set
            {
                if (OesMember != null)
                {
                    OesMember.CorrespondentAccountNumber = value;
                    RaisePropertyChanged(() => CorrespondentAccountNumber);
                }
            }
        }
        #endregion

        #region OesOperationBeneficiarySignEnumList
        /// <summary>
        /// A new dictionary is built on every read, unlike the cached OesClientTypeList.
        /// </summary>
        public IDictionary<OesOperationBeneficiarySign, string> OesOperationBeneficiarySignList
        {
            get { return EnumUtility.GetDictionary<OesOperationBeneficiarySign>(); }
        }
        #endregion

        #region SelectedOesOperationBeneficiarySign
        /// <summary>
        /// Nullable so that both a missing member and an unset sign read as no selection.
        /// </summary>
        public OesOperationBeneficiarySign? SelectedOesOperationBeneficiarySign
        {
            get
            {
                if (!IsMemberEmpty)
                {
                    return OesMember.BeneficiaryIdentificationSign;
                }
                return null;
            }
            set
            {
                if (!IsMemberEmpty)
                {
                    OesMember.BeneficiaryIdentificationSign = (OesOperationBeneficiarySign?)value;
                    RaisePropertyChanged(() => SelectedOesOperationBeneficiarySign);
                }
            }
        }

        #endregion

        #region OesOperationMemberCardSignEnumList
        /// <summary>
        /// Like the beneficiary-sign list, rebuilt from the enum on every read.
        /// </summary>
        public IDictionary<OesOperationMemberCardSign, string> OesOperationMemberCardSignList
        {
            get { return EnumUtility.GetDictionary<OesOperationMemberCardSign>(); }
        }
        #endregion

        #region SelectedOesOperationMemberCardSign
        public OesOperationMemberCardSign? SelectedOesOperationMemberCardSign
        {
            get
            {
                if (!IsMemberEmpty)
                {
                    return OesMember.CardParams;
                }
                return null;
            }
            set
            {
                if (!IsMemberEmpty)
                {
                    OesMember.CardParams = (OesOperationMemberCardSign?)value;
                    RaisePropertyChanged(() => SelectedOesOperationMemberCardSign);
                }
            }
        }

        #endregion

        #region CardEmitentBankName

        public string CardEmitentBankName
        {
            get
            {
                if (OesMember != null)
                {
                    return OesMember.CardEmitentBankName;
                }
                return string.Empty;
            }

            set
            {
                if (OesMember != null)
                {
                    OesMember.CardEmitentBankName = value;
                    RaisePropertyChanged(() => CardEmitentBankName);
                }
            }
        }
        #endregion

        #region CardEmitentBankBIK

        public string CardEmitentBankBIK
        {
            get
            {
                if (OesMember != null)
                {
                    return OesMember.CardEmitentBankBIK;
                }
                return string.Empty;
            }

            set
            {
                if (OesMember != null)
                {
                    OesMember.CardEmitentBankBIK = value;
                    RaisePropertyChanged(() => CardEmitentBankBIK);
                }
            }
        }
        #endregion

        #region IsCardSignVisibile

        /// <summary>
        /// Card fields apply only to members on the Beneficiary or Id side of the operation;
        /// without a member the result is false.
        /// </summary>
        public bool IsCardSignVisibile
        {
            get 
            {
                if(!IsMemberEmpty)
                {
                    return OesMember.OperationSide == OesOperationMemberSide.Beneficiary ||
                        OesMember.OperationSide == OesOperationMemberSide.Id;
                }
                return false;
            }
        }
        #endregion
        #region ServiceBankName

        /// <summary>
        /// The bank-detail wrappers use IsMemberEmpty as the guard, which is the same null test as
        /// OesMember != null.
        /// </summary>
        public string ServiceBankName
		{
			get
			{
                if (!IsMemberEmpty)
                {
                    return OesMember.ServiceBankName;
				}
				return string.Empty;
			}

			set
			{
                if (!IsMemberEmpty)
                {
                    OesMember.ServiceBankName = value;
                    RaisePropertyChanged(() => ServiceBankName);
                }
			}
		}
		#endregion

        #region ServiceBankBIK

        public string ServiceBankBIK
		{
			get
			{
                if (!IsMemberEmpty)
                {
                    return OesMember.ServiceBankBIK;
				}
				return string.Empty;
			}

			set
			{
				if (!IsMemberEmpty)
                {
                    OesMember.ServiceBankBIK = value;
                    RaisePropertyChanged(() => ServiceBankBIK);
                }
			}
		}
		#endregion

        #region ServiceBankCountry

        /// <summary>
        /// Country wrappers return null rather than an empty string when there is no member.
        /// </summary>
        public ICountry ServiceBankCountry
		{
			get
			{
                if (!IsMemberEmpty)
                {
                    return OesMember.ServiceBankCountry;
				}
				return null;
			}

			set
			{
				if (!IsMemberEmpty)
                {
                    OesMember.ServiceBankCountry = value;
                    RaisePropertyChanged(() => ServiceBankCountry);
                }
			}
		}
		#endregion

        #region IntermediateBankName

        public string IntermediateBankName
		{
			get 
			{
				if (!IsMemberEmpty)
				{
					return OesMember.IntermediateBankName;
				}
				return string.Empty;
			}

			set 
			{
				if (!IsMemberEmpty)
                {
                    OesMember.IntermediateBankName = value;
                    RaisePropertyChanged(() => IntermediateBankName);
                }
			}
		}
		#endregion

		#region IntermediateBankBIK

		public string IntermediateBankBIK
		{
			get
			{
				if (!IsMemberEmpty)
				{
					return OesMember.IntermediateBankBIK;
				}
				return string.Empty;
			}

			set
			{
				if (!IsMemberEmpty)
                {
                    OesMember.IntermediateBankBIK = value;
                    RaisePropertyChanged(() => IntermediateBankBIK);
                }
			}
		}
		#endregion

		#region IntermediateBankCountry

		public ICountry IntermediateBankCountry
		{
			get
			{
				if (!IsMemberEmpty)
				{
					return OesMember.IntermediateBankCountry;
				}
				return null;
			}

			set
			{
				if (!IsMemberEmpty)
                {
                    OesMember.IntermediateBankCountry = value;
                    RaisePropertyChanged(() => IntermediateBankCountry);
                }
			}
		}
		#endregion
		#region CountryList

		/// <summary>
		/// A single shared collection from RCountryCollection, the same for every member and every
		/// view instance.
		/// </summary>
		public ICountryCollection CountryList
		{
			get { return RCountryCollection.CountryCollection; }
		}
        #endregion
        
        #endregion

		#region Methods

        /// <summary>
        /// Raising PropertyChanged with a null name tells bindings that every property of this
        /// control may have changed, which is needed because nearly all of them derive from
        /// OesMember.
        /// </summary>
        private static void OnOesMemberChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var member = sender as SuspectOperationMemberView;
			if (member != null)
			{
                member.RaisePropertyChanged(null);
			}
        }
		
		#endregion
		
        #region Commands

        #region RefreshClientDataCommand
		
        /// <summary>
        /// Built once, on first read, with CanExecute delegated to
        /// RefreshClientDataCommandCanExecute.
        /// </summary>
        public ICommand RefreshClientDataCommand
		{
			get
			{
				if (m_RefreshClientDataCommand == null)
					m_RefreshClientDataCommand = new RDelegateCommand(() => RefreshClientDataCommandExecute(),
						() => RefreshClientDataCommandCanExecute());
				return m_RefreshClientDataCommand;
			}
		}
        /// <summary>
        /// Enabled only for a member whose IsInnerClient is true and only while the control is not
        /// read-only; a null IsInnerClient or a missing member disables it.
        /// </summary>
        private bool RefreshClientDataCommandCanExecute()
        {
            if (OesMember != null)
            {
                if (OesMember.IsInnerClient != null && OesMember.IsInnerClient.Value)
                {
                    return !IsReadOnly;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Relies on CanExecute having ensured that IsInnerClient has a value. It takes the
        /// underlying client from the historical wrapper (RHistoricalClient for natural members,
        /// RHistoricalLegal otherwise), looks up that client's cut of history on the current date,
        /// rebinds the member to its ID and then refreshes every binding.
        /// </summary>
        private void RefreshClientDataCommandExecute()
        {
            if (OesMember.IsInnerClient.Value)
            {
                IClient curClient;
                if (IsNaturalMember)
                {
                    curClient = (NaturalClient as RHistoricalClient).Client;
                }
                else
                {
                    curClient = (LegalClient as RHistoricalLegal).Legal;
                }
                RCutOfHistory actualCutOfHistory = RCutOfHistory.GetObjectCutOfHistoryOnDate(curClient);
                OesMember.SetHistoryID(actualCutOfHistory.ID);
                RaisePropertyChanged(null);
            }
        }
        #endregion
        #endregion

        #region OesViewModels Field&Props

        /// <summary>
        /// Cache for the natural-client search operation, filled by GetNaturalClientOperation.
        /// </summary>
        private ITypicalOperation _getNaturalClientOperation;

        private RNamedNullableValueListBase _getNaturalClientOperationParameters;

        private ITypicalOperation _getLegalClientOperation;

        private RNamedNullableValueListBase _getLegalClientOperationParameters;

        /// <summary>
        /// Resolved once by the system name GetNaturalClient and reused after that.
        /// </summary>
        public ITypicalOperation GetNaturalClientOperation
        {
            get
            {
                if (_getNaturalClientOperation == null)
                {
                    _getNaturalClientOperation = RTypicalOperation.GetOperation(TypicalOperationSystemName.GetNaturalClient);
                }
                return _getNaturalClientOperation;
            }
        }

        /// <summary>
        /// Returns a new, empty parameter list on every read, overwriting the field each time.
        /// </summary>
        public RNamedNullableValueListBase GetNaturalClientOperationParameters
        {
            get
            {
                _getNaturalClientOperationParameters = new RNamedNullableValueList();
                return _getNaturalClientOperationParameters;
            }
        }

        /// <summary>
        /// Resolved once by the system name GetLegalClient and reused after that.
        /// </summary>
        public ITypicalOperation GetLegalClientOperation
        {
            get
            {
                if (_getLegalClientOperation == null)
                {
                    _getLegalClientOperation = RTypicalOperation.GetOperation(TypicalOperationSystemName.GetLegalClient);
                }
                return _getLegalClientOperation;
            }
        }

        /// <summary>
        /// Returns a new list on every read holding one named parameter, "ВыбиратьОбъект", with the
        /// numeric value 1; the natural-client counterpart passes no parameters.
        /// </summary>
        public RNamedNullableValueListBase GetLegalClientOperationParameters
        {
            get
            {
                _getLegalClientOperationParameters = new RNamedNullableValueList();
                var selectObjectParameter = new RNamedNullableValue("ВыбиратьОбъект", new NumberWrapper(1m));
                _getLegalClientOperationParameters.Add(selectObjectParameter);
                return _getLegalClientOperationParameters;
            }
        }

		#endregion

    }
}
