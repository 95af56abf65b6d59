/*
 * Holds one terminal record, read through DIVISION.GetTerminal and written through
 * DIVISION.SaveTerminal, with each mapped column kept in a private field whose getter calls
 * CheckLoad first. Code properties such as CompanyCode, TerminalTypeCode, POSDataCodeID,
 * AuthServiceCenterId and OfficeId are the stored state. Firm, TypeTerminal, POSDataCode,
 * AuthServiceCenter and Workplace are cached objects, fetched again when the cached ID no longer
 * matches the code. Several boolean and index properties read and write single character positions
 * of the FlagsTerminal string. The address, contact, schedule and currency collections load on
 * first access. VirtSave saves a changed workplace, then the terminal row, then each collection
 * whose save flag is set.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Linq;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Address;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.Core.MetadataCommon;
using QUARATOR.Business.Core.Notification;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Business.Schedule;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Pattern;
using QUARATOR.Core.Pattern.Builder;
using QUARATOR.Database.Core;
using QUARATOR.Database.InteractionProvider.Core;
using QUARATOR.Money;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Business.Card;
using QUARATOR.Common.Xml;

namespace QUARATOR.Business.BankTopology
{
    /// <summary>
    /// Both procedures receive the four context IDs listed below and exchange ID in both directions
    /// through p_nOBID. The save procedure also gets the New property as the char parameter p_bNew.
    /// </summary>
    [RSavedProcedure("DIVISION.SaveTerminal", ThisOnly = true)]
    [RContextParameter(RContextParameter.OPID, "p_nOPID", "p_nOPID")]
    [RContextParameter(RContextParameter.PHID, "p_nPHID", "p_nPHID")]
    [RContextParameter(RContextParameter.EMID, "p_nEMID", "p_nEMID")]
    [RContextParameter(RContextParameter.SEID, "p_nSEID", "p_nSEID")]
    [RSavedClassProperty("", "p_bNew", "New", SavedOraType = DbParameterType.cChar, SavedDirection = ParameterDirection.Input)]
    [RLoadProcedure("DIVISION.GetTerminal", ThisOnly = true)]
    [RSavedClassProperty("p_nOBID", "p_nOBID", "ID", LoadOraType = DbParameterType.cChar, LoadDirection = ParameterDirection.InputOutput, SavedOraType = DbParameterType.cChar, SavedDirection = ParameterDirection.InputOutput)]
    public class RTerminal : RObject
    {
        #region Constructor
        public RTerminal()
            : base()
        {
        }
        /// <summary>
        /// Only records the ID. Every mapped getter below calls CheckLoad before it reads its
        /// field.
        /// </summary>
        public RTerminal(decimal id)
            : this()
        {
            SetID(id);
        }
        /// <summary>
        /// Chains to the ID constructor and then overwrites _IsLoad with the given flag.
        /// EmptyTerminal passes true here for its instance with ID 0.
        /// </summary>
        public RTerminal(decimal id, bool Loaded)
            : this(id)
        {
            _IsLoad = Loaded;
        }
        #endregion

        #region Initialization
        /// <summary>
        /// Tags this object with the Terminal object type after base initialisation.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            SetTypeID((long)RObjectStandardTypes.Terminal);
        }
        #endregion

        #region ITerimanl Implementations

        private string _terminalId;
        [RSavedProperty("B54P041", "p_sP041")]
        [RValidateProperty]
        public string TerminalId
        {
            get
            {
                CheckLoad();
                return _terminalId;
            }
            set
            {
                _terminalId = value;
                // The new terminal ID is pushed into every currency item. Reading
                // CurrencyCollection creates and loads that collection if it does not exist yet,
                // so the first assignment of TerminalId also triggers that load.
                if (CurrencyCollection != null && CurrencyCollection.Count > 0)
                {
                    foreach (RTerminalCurrency itm in CurrencyCollection)
                    {
                        itm.TerminalID = _terminalId;
                    }
                }
                NotifyPropertyChanged(() => TerminalId);

            }
        }

        private Nullable<decimal> _companyCode;
        /// <summary>
        /// CompanyCode is the stored key behind both Firm and Company. Its setter notifies the
        /// properties that depend on it, so bound readers call those getters again and they refetch
        /// against the new code.
        /// </summary>
        [RSavedProperty("B54MRBR", "p_nMRBR")]
        public Nullable<decimal> CompanyCode
        {

            get
            {
                CheckLoad();
                return _companyCode;
            }
            set
            {
                _companyCode = value;
                NotifyPropertyChanged(() => CompanyCode);
                NotifyPropertyChanged(() => Firm);
                NotifyPropertyChanged(() => POSDataCode);
                NotifyPropertyChanged(() => TerminalTypeCode);
                NotifyPropertyChanged(() => TypeTerminal);
            }
        }

        private IFirm _firm = null;
        [RValidateProperty]
        public IFirm Firm
        {
            get
            {
                // A firm is fetched only for a positive code that differs from the cached firm's
                // ID. A null or non-positive code yields null.
                if (CompanyCode != null)
                {
                    if (_firm == null || _firm.ID != CompanyCode)
                    {
                        if (CompanyCode > 0)
                        {
                            try
                            {
                                // If this fetch throws, CompanyCode is set to null, which raises
                                // its notifications. Later reads then return null without
                                // retrying.
                                _firm = RBusinessObjectFactory.Current.GetObject<IFirm>(CompanyCode.Value);
                            }
                            catch (Exception e) //при запросе компании и/или эквайера при не корректном выставлениии компании не падать              
                            {
                                _firm = null;
                                CompanyCode = null;
                            }
                        }
                        else
                        {
                            _firm = null;
                        }
                    }
                }
                else
                {
                    _firm = null;
                }

                return _firm;
            }
            set
            {
                // Assigning a firm also copies its Acquirer into AuthServiceCenter when it has
                // one. Assigning null stores code 0 rather than null, and the getter treats 0 as
                // no firm.
                if (value != null)
                {
                    _firm = value;
                    CompanyCode = _firm.ID;

                    if (_firm.Acquirer != null)
                    {
                        AuthServiceCenter = _firm.Acquirer;
                    }
                }
                else
                {
                    _firm = null;
                    CompanyCode = 0;
                }

            }
        }

        private IFirmAndFilialGeneralInfo _company = null;
        public IFirmAndFilialGeneralInfo Company
        {
            get
            {
                // Uses the same key as Firm but fetches it as IFirmAndFilialGeneralInfo. The null
                // check reads the raw field, and no exception handling wraps the fetch, so a
                // failed lookup reaches the caller.
                if (_companyCode != null)
                {
                    if (_company == null || CompanyCode.Value != _company.ID)
                    {
                        _company = RBusinessObjectFactory.Current.GetObject<IFirmAndFilialGeneralInfo>(CompanyCode.Value);
                    }
                }
                else
                {
                    _company = null;
                }

                return _company;
            }
            set
            {
                _company = value;
                // Null maps to code 0, the same as the Firm setter.
                CompanyCode = (value != null) ? value.ID : (decimal?)0;
                NotifyPropertyChanged(() => Company);
            }
        }

        /// <summary>
        /// Defaults to 0, so the first TypeTerminal read on a fresh object fetches the type with ID
        /// 0.
        /// </summary>
        private decimal _terminalTypeCode = 0;
        [RSavedProperty("B54TRTC", "p_nTRTC")]
        [RValidateProperty]
        public decimal TerminalTypeCode
        {
            get
            {
                CheckLoad();
                return _terminalTypeCode;
            }
            set
            {
                _terminalTypeCode = value;
                NotifyPropertyChanged(() => TerminalTypeCode);
                NotifyPropertyChanged(() => TypeTerminal);
            }
        }

        private RTypeTerminal _typeTerm = null;
        [RValidateProperty]
        public RTypeTerminal TypeTerminal
        {
            get
            {
                // Fetches whenever the cache is empty or its ID differs, including for code 0.
                // Unlike Firm, it has no guard for zero and no catch around the fetch.
                if (_typeTerm == null || _typeTerm.ID != TerminalTypeCode)
                {
                    _typeTerm = RBusinessObjectFactory.Current.GetObject<RTypeTerminal>(TerminalTypeCode);
                }
                return _typeTerm;
            }
            set
            {
                if (value != null)
                {
                    _typeTerm = value;
                    TerminalTypeCode = value.ID;
                }
                else
                {
                    // Null is replaced by the type with ID 0 rather than stored as null. The next
                    // read then matches code 0 against the cache and does not fetch again.
                    _typeTerm = RBusinessObjectFactory.Current.GetObject<RTypeTerminal>(0);
                    TerminalTypeCode = 0;
                }
            }
        }

        private decimal _stateID;
        [RSavedProperty("B54TRST", "p_nTRST")]
        public decimal StateID
        {
            get
            {
                CheckLoad();
                return _stateID;
            }
            set
            {
                _stateID = value;
                NotifyPropertyChanged(() => StateID);
            }
        }
        public IState State
        {
            get
            {
                // Finds the metadata application state whose ApplicationStateID, cast to decimal,
                // equals StateID. It returns null when none matches, for example when StateID is 0
                // and no state carries 0.
                return StateList.FirstOrDefault(st => (decimal)st.ApplicationStateID == StateID);
            }
            set
            {
                if (value != null)
                {
                    // A null state stores 0 as StateID.
                    StateID = value.ApplicationStateID;
                }
                else
                {
                    StateID = 0;
                }
                NotifyPropertyChanged(() => KktNumber);
            }
        }
        public IStateCollection StateList
        {
            get
            {
                // Read from MetadataObject on every access; nothing is cached on this object.
                IStateCollection States = MetadataObject.ApplicationStates;
                return States;
            }
        }

        private Nullable<decimal> _POSDataCodeID;
        [RSavedProperty("B54POSI", "p_nPOSI")]
        [RValidateProperty]
        public Nullable<decimal> POSDataCodeID
        {
            get
            {
                CheckLoad();
                return _POSDataCodeID;
            }
            set
            {
                // Both the ID and the POSDataCode view are notified, so bound readers refetch the
                // code object.
                _POSDataCodeID = value;
                NotifyPropertyChanged(() => POSDataCodeID);
                NotifyPropertyChanged(() => POSDataCode);
            }
        }

        private POSDataCode _posDataCode = null;
        [RValidateProperty]
        public POSDataCode POSDataCode
        {
            get
            {
                if (POSDataCodeID != null)
                {
                    // For a positive ID that differs from the cache, a new POSDataCode is built
                    // and loaded. A null or non-positive ID gives null.
                    if (POSDataCodeID > 0)
                    {
                        if ((_posDataCode == null) || (_posDataCode.ID != POSDataCodeID.Value))
                        {
                            _posDataCode = new POSDataCode(POSDataCodeID.Value);
                            _posDataCode.Load();
                        }
                    }
                    else
                    {
                        _posDataCode = null;
                    }
                }
                else
                {
                    _posDataCode = null;
                }
                return _posDataCode;
            }
            set
            {
                if (value != null)
                {
                    // Assigning a code copies both its ID and its PosDataCode text into the two
                    // saved columns. Assigning null clears only the ID and leaves POSDataCodeValue
                    // as it was.
                    _posDataCode = value;
                    POSDataCodeID = _posDataCode.ID;
                    POSDataCodeValue = _posDataCode.PosDataCode;
                }
                else
                {
                    _posDataCode = null;
                    POSDataCodeID = null;
                }
            }
        }

        private string _POSDataCodeValue;
        [RSavedProperty("B54P022", "p_sP022")]
        public string POSDataCodeValue
        {
            get
            {
                CheckLoad();
                return _POSDataCodeValue;
            }
            set
            {
                _POSDataCodeValue = value;
                NotifyPropertyChanged(() => POSDataCodeValue);
            }
        }

        /// <summary>
        /// Starts as an empty string rather than null before any load.
        /// </summary>
        private string _kktNum = string.Empty;
        [RSavedProperty("B54TRRN", "p_sTRRN")]
        [RValidateProperty]
        public string KktNumber
        {
            get
            {
                CheckLoad();
                return _kktNum;
            }
            set
            {
                _kktNum = value;
                NotifyPropertyChanged(() => KktNumber);
            }
        }

        private int _journalFormat;
        [RSavedProperty("B54JLFM", "p_nJLFM")]
        public int JournalFormatID
        {
            get
            {
                CheckLoad();
                return _journalFormat;
            }
            set
            {
                // Changing the ID also notifies JournalFormat, which is computed from it.
                _journalFormat = value;
                NotifyPropertyChanged(() => JournalFormatID);
                NotifyPropertyChanged(() => JournalFormat);
            }
        }

        public IStandardCollectionItem JournalFormat
        {
            get
            {
                // Searches the JOURNAL_FORMAT standard collection on every read. It returns null
                // when no item has the stored ID.
                return JournalFormatCollecton.FirstOrDefault(itm => itm.ID == JournalFormatID);
            }
            set
            {
                if (value != null)
                {
                    // Null stores ID 0.
                    JournalFormatID = value.ID;
                }
                else
                {
                    JournalFormatID = 0;
                }
            }

        }
        public RStandardCollection JournalFormatCollecton
        {
            get
            {
                // Fetched from RStandardCollectionPull on every access and not cached here.
                return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.JOURNAL_FORMAT);
            }
        }

        private Nullable<decimal> _terminalNetworkId;
        [RSavedProperty("B54TNID", "p_nTNID")]
        public Nullable<decimal> TerminalNetworkId
        {
            get
            {
                CheckLoad();
                return _terminalNetworkId;
            }
            set
            {
                _terminalNetworkId = value;
                NotifyPropertyChanged(() => TerminalNetworkId);
            }
        }

        /// <summary>
        /// A fixed-width character string of flags. Each property below reads one position with
        /// ByteGet, builds a new string with ByteSet and assigns it back here. Every flag change
        /// therefore passes through this setter.
        /// </summary>
        private string _flagsTerminal = "        000   00  ";
        [RSavedProperty("B54TRFL", "p_sTRFL")]
        public string FlagsTerminal 
        {
            get
            {
                CheckLoad();
                return _flagsTerminal;
            }
            set
            {
                _flagsTerminal = value;
                // The derived flag and index properties have no fields of their own, so each one
                // is notified here whenever the string changes.
                NotifyPropertyChanged(() => FlagsTerminal);
                NotifyPropertyChanged(() => IsSmartCard);
                NotifyPropertyChanged(() => IsPayCard);
                NotifyPropertyChanged(() => IsPayment);
                NotifyPropertyChanged(() => CashInIndex);
                NotifyPropertyChanged(() => SuspectIndex);
                NotifyPropertyChanged(() => OwnsAndUsesIndex);
                NotifyPropertyChanged(() => StateUsesIndex);
                NotifyPropertyChanged(() => TypeSettlementDeviceIndex);
                NotifyPropertyChanged(() => LocationDeviceIndex);
                NotifyPropertyChanged(() => IsRecycBanknote);
            }
        }

        public bool IsSmartCard
        {
            get
            {
                // True only for the character "1". Clearing writes a space here, while the other
                // boolean flags write "0"; both read back as false.
                string st = FlagsTerminal.ByteGet(3);
                return st.Equals("1");
            }
            set
            {
                if (value == true)
                {
                    FlagsTerminal = FlagsTerminal.ByteSet(3, "1");
                }
                else
                {
                    FlagsTerminal = FlagsTerminal.ByteSet(3, " ");
                }
            }
        }

        public decimal SuspectIndex
        {
            get
            {
                // A blank or non-numeric character reads as 0.
                string st = FlagsTerminal.ByteGet(6);
                decimal index = 0;
                if (string.IsNullOrWhiteSpace(st) || !decimal.TryParse(st, out index))
                {
                    index = 0;
                }
                return index;
            }
            set
            {
                decimal ind = value;
                // Values outside 0 to 9 become 0, and 0 is stored as a space. For example, setting
                // 12 stores a space, which the getter reads back as 0.
                ind = ind > 9 || ind < 0 ? 0 : ind;
                FlagsTerminal = FlagsTerminal.ByteSet(6, ind == 0 ? " " : ind.ToString());
            }
        }

        public INamedValueCollection SuspectList
        {
            get
            {
                // Looks up the metadata attribute by name and returns its possible values as
                // given, with no placeholder entry.
                IAttribute attr = MetadataObject.AllAttributes.FindByAnyName("Suspect");
                return attr.GetPossibleValues();
            }
        }

        public decimal CashInIndex
        {
            get
            {
                string st = FlagsTerminal.ByteGet(9);
                decimal index = 0;
                // Any character that does not parse reads as 0.
                if (!decimal.TryParse(st, out index))
                {
                    index = 0;
                }
                return index;
            }
            set
            {
                decimal ind = value;
                // Out-of-range input becomes 0, and unlike SuspectIndex, 0 is written as the digit
                // "0". Setting 0, for example from input 15, then clears IsRecycBanknote, which
                // writes its own position through FlagsTerminal after this write.
                ind = ind > 9 || ind < 0 ? 0 : ind;
                FlagsTerminal = FlagsTerminal.ByteSet(9, ind.ToString());
                //Прием банкнот
                if (ind == 0)
                {
                    IsRecycBanknote = false;
                }
            }
        }

        public INamedValueCollection CashInList
        {
            get
            {
                //прием банкнот
                IAttribute attr = MetadataObject.AllAttributes.FindByAnyName("CashIn");
                // Returns the attribute's possible values directly.
                return attr.GetPossibleValues();
            }
        }

        //Платежные операции
        public bool IsPayment
        {
            get
            {
                // True only for "1"; false writes "0".
                string st = FlagsTerminal.ByteGet(10);
                return st.Equals("1");
            }
            set
            {
                if (value == true)
                {
                    FlagsTerminal = FlagsTerminal.ByteSet(10, "1");
                }
                else
                {
                    FlagsTerminal = FlagsTerminal.ByteSet(10, "0");
                }
            }
        }

        //Требуемая правовая модель 
        public decimal OwnsAndUsesIndex
        {
            get
            {
                string st = FlagsTerminal.ByteGet(13);
                decimal index = 0;
                // A non-numeric character reads as 0.
                if (!decimal.TryParse(st, out index))
                {
                    index = 0;
                }

                return index;
            }
            set
            {
                decimal ind = value;
                // Values outside 0 to 9 are stored as "0".
                ind = ind > 9 || ind < 0 ? 0 : ind;
                FlagsTerminal = FlagsTerminal.ByteSet(13, ind.ToString());
            }
        }

        public INamedValueCollection OwnsAndUsesList
        {
            get
            {
                IAttribute attr = MetadataObject.AllAttributes.FindByAnyName("OwnsAndUses");
                // Copies the attribute's possible values into a new collection, without the
                // placeholder entry that the three lists below prepend.
                INamedValueCollection col = new NamedValueCollection();
                foreach (INamedValue itm in attr.GetPossibleValues())
                {
                    col.Add(itm);
                }
                return col;
            }
        }

        //Тип отображаемой схемы 
        public decimal StateUsesIndex
        {
            get
            {
                string st = FlagsTerminal.ByteGet(14);
                decimal index = 0;
                // A non-numeric character reads as 0.
                if (!decimal.TryParse(st, out index))
                {
                    index = 0;
                }

                return index;
            }
            set
            {
                decimal ind = value;
                // Values outside 0 to 9 are stored as "0".
                ind = ind > 9 || ind < 0 ? 0 : ind;
                FlagsTerminal = FlagsTerminal.ByteSet(14, ind.ToString());
            }
        }

        public INamedValueCollection StateUsesList
        {
            get
            {
                IAttribute attr = MetadataObject.AllAttributes.FindByAnyName("StateUses");
                INamedValueCollection col = new NamedValueCollection();
                // A placeholder entry with value 0 goes first. It matches the index the getter
                // reports for an unset or unparseable position.
                INamedValue val = new NamedValue(0m, "<не задан>");
                col.Add(val);
                foreach (INamedValue itm in attr.GetPossibleValues())
                {
                    col.Add(itm);
                }
                return col;
            }
        }                

        //Моно карта
        public bool IsPayCard
        {
            get
            {
                // True only for "1"; false writes "0".
                string st = FlagsTerminal.ByteGet(15);
                return st.Equals("1");
            }
            set
            {
                if (value == true)
                {
                    FlagsTerminal = FlagsTerminal.ByteSet(15, "1");
                }
                else
                {
                    FlagsTerminal = FlagsTerminal.ByteSet(15, "0");
                }
            }
        }

        //Тип устройства расчета
        public decimal TypeSettlementDeviceIndex
        {
            get
            {
                string st = FlagsTerminal.ByteGet(16);
                decimal index = 0;
                // A non-numeric character reads as 0.
                if (!decimal.TryParse(st, out index))
                {
                    index = 0;
                }

                return index;
            }
            set
            {
                decimal ind = value;
                ind = ind > 9 || ind < 0 ? 0 : ind;
                // Value 2 clears IsSmartCard and IsPayCard first. Each of those writes
                // FlagsTerminal, and the ByteSet below reads the already updated string, so all
                // three changes survive.
                if (ind == 2)
                {
                    IsSmartCard = false;
                    IsPayCard = false;
                }
                FlagsTerminal = FlagsTerminal.ByteSet(16, ind.ToString());
            }
        }

        public INamedValueCollection TypeSettlementDeviceList
        {
            get
            {
                IAttribute attr = MetadataObject.AllAttributes.FindByAnyName("TypeSettlDevice");
                INamedValueCollection col = new NamedValueCollection();

                // Placeholder entry with value 0, ahead of the attribute's values.
                INamedValue val = new NamedValue(0m, "<не задан>");
                col.Add(val);
                foreach (INamedValue itm in attr.GetPossibleValues())
                {
                    col.Add(itm);
                }
                return col;
            }
        }

        public decimal LocationDeviceIndex
        {
            get
            {
                string st = FlagsTerminal.ByteGet(17);
                decimal index = 0;
                // A non-numeric character reads as 0.
                if (!decimal.TryParse(st, out index))
                {
                    index = 0;
                }

                return index;
            }
            set
            {
                decimal ind = value;
                // Values outside 0 to 9 are stored as "0".
                ind = ind > 9 || ind < 0 ? 0 : ind;
                FlagsTerminal = FlagsTerminal.ByteSet(17, ind.ToString());
            }
        }

        public INamedValueCollection LocationDeviceList
        {
            get
            {
                IAttribute attr = MetadataObject.AllAttributes.FindByAnyName("LocDevice");
                INamedValueCollection col = new NamedValueCollection();

                // Placeholder entry with value 0, ahead of the attribute's values.
                INamedValue val = new NamedValue(0m, "<не задан>");
                col.Add(val);
                foreach (INamedValue itm in attr.GetPossibleValues())
                {
                    col.Add(itm);
                }
                return col;
            }
        }

        //Прием монет и банкнот
        public bool IsRecycBanknote
        {
            get
            {
                // True only for "1". Also forced to false when CashInIndex is set to 0.
                string st = FlagsTerminal.ByteGet(18);
                return st.Equals("1");
            }
            set
            {
                if (value == true)
                {
                    FlagsTerminal = FlagsTerminal.ByteSet(18, "1");
                }
                else
                {
                    FlagsTerminal = FlagsTerminal.ByteSet(18, "0");
                }
            }
        }

        /// <summary>
        /// Defaults to 0, which the AuthServiceCenter getter treats as an ID to fetch, not as
        /// unset.
        /// </summary>
        private decimal _authServiceCenterId;
        [RSavedProperty("B54ASCI", "p_nASCI")]
        public decimal AuthServiceCenterId
        {
            get
            {
                CheckLoad();
                return _authServiceCenterId;
            }
            set
            {
                _authServiceCenterId = value;
                NotifyPropertyChanged(() => AuthServiceCenterId);
                NotifyPropertyChanged(() => AuthServiceCenter);
            }
        }

        private IExternalSystem _authServiceCenter = null;
        [RValidateProperty]
        public IExternalSystem AuthServiceCenter
        {
            get
            {
                // Any ID above -1, including the default 0, is fetched through CallFactory and
                // loaded when the cache differs; -1 or lower gives null. A failed fetch or Load
                // leaves the cache null but keeps the ID, so the next read tries again.
                if (AuthServiceCenterId > -1)
                {
                    if (_authServiceCenter == null || _authServiceCenter.ID != AuthServiceCenterId)
                    {
                        try
                        {
                            _authServiceCenter = (IExternalSystem)CallFactory(AuthServiceCenterId, 0, typeof(IExternalSystem));
                            _authServiceCenter.Load();
                        }
                        catch (Exception e) //при запросе компании и/или эквайера при не корректном выставлениии эквайера не падать
                        {
                            _authServiceCenter = null;
                        }
                    }
                }
                else
                {
                    _authServiceCenter = null;
                }

                return _authServiceCenter;
            }
            set
            {
                if (value != null)
                {
                    // A non-null value is taken only when its ID differs from the stored one;
                    // otherwise the cached object stays. Null stores -1, the value the getter
                    // treats as no center.
                    if (AuthServiceCenterId != value.ID)
                    {
                        _authServiceCenter = value;
                        AuthServiceCenterId = _authServiceCenter.ID;
                    }
                }
                else
                {
                    _authServiceCenter = null;
                    AuthServiceCenterId = -1;
                }
            }
        }

        private Nullable<decimal> _officeId;
        [RSavedProperty("B54OFID", "p_nOFID")]
        public Nullable<decimal> OfficeId
        {
            get
            {
                CheckLoad();
                return _officeId;
            }
            set
            {
                // Changing the ID notifies Workplace so bound readers refetch it.
                _officeId = value;
                NotifyPropertyChanged(() => OfficeId);
                NotifyPropertyChanged(() => Workplace);
            }
        }

        private IWorkstation _workplace;
        public IWorkstation Workplace
        {
            get
            {
                if (OfficeId != null)
                {
                    if (_workplace == null || _workplace.ID != OfficeId)
                    {
                        // A positive ID loads the workstation. If that throws, OfficeId becomes
                        // null and later reads return null without retrying. A negative ID maps to
                        // RWorkstation.Empty, and 0 gives null.
                        if (OfficeId > 0)
                        {
                            try
                            {
                                _workplace = RWorkstation.GetWorkstation(OfficeId.Value);
                                _workplace.Load();
                            }
                            catch
                            {
                                OfficeId = null;
                                _workplace = null;
                            }
                        }
                        else
                            if (OfficeId < 0 && OfficeId != null)
                            {
                                _workplace = RWorkstation.Empty;
                            }
                            else
                            {
                                _workplace = null;
                            }
                    }
                }
                else
                {
                    _workplace = null;
                }
                return _workplace;
            }
            set
            {
                // A non-null value copies its ID into OfficeId, including the ID of
                // RWorkstation.Empty. Null clears OfficeId to null.
                _workplace = value;
                if (_workplace != null)
                {
                    OfficeId = _workplace.ID;
                }
                else
                {
                    OfficeId = null;
                }

            }
        }

        private string _pinpadParamString;
        [RSavedProperty("B54PPAD", "p_sPPAD")]
        public string PinpadParamString
        {
            get
            {
                CheckLoad();
                return _pinpadParamString;
            }
            set
            {
                _pinpadParamString = value;
                NotifyPropertyChanged(() => PinpadParamString);
            }
        }

        /// <summary>
        /// Date columns, read through CheckLoad like the other mapped fields.
        /// </summary>
        private DateTime _registrationDate;
        [RSavedProperty("B54REGD", "p_dREGD")]
        public DateTime RegistrationDate
        {
            get
            {
                CheckLoad();
                return _registrationDate;
            }
            set
            {
                _registrationDate = value;
                NotifyPropertyChanged(() => RegistrationDate);
            }
        }

        private DateTime _changeDate;
        [RSavedProperty("B54CHAD", "p_dCHAD")]
        public DateTime ChangeDate
        {
            get
            {
                CheckLoad();
                return _changeDate;
            }
            set
            {
                _changeDate = value;
                NotifyPropertyChanged(() => ChangeDate);
            }
        }

        /// <summary>
        /// The coordinates are nullable, so an unset position stays distinct from zero.
        /// </summary>
        private Nullable<decimal> _northernLatitude;
        [RSavedProperty("B54NLAT", "p_nNLAT")]
        public Nullable<decimal> NorthernLatitude
        {
            get
            {
                CheckLoad();
                return _northernLatitude;
            }
            set
            {
                _northernLatitude = value;
                NotifyPropertyChanged(() => NorthernLatitude);
            }
        }

        private Nullable<decimal> _easternLongitude;
        [RSavedProperty("B54ELON", "p_nELON")]
        public Nullable<decimal> EasternLongitude
        {
            get
            {
                CheckLoad();
                return _easternLongitude;
            }
            set
            {
                _easternLongitude = value;
                NotifyPropertyChanged(() => EasternLongitude);
            }
        }

        private string _placeOfInstallation;
        [RSavedProperty("B54PLOI", "p_sPLOI")]
        public string PlaceOfInstallation
        {
            get
            {
                CheckLoad();
                return _placeOfInstallation;
            }
            set
            {
                _placeOfInstallation = value;
                NotifyPropertyChanged(() => PlaceOfInstallation);
            }
        }

        public RAddressCollection _AddressCollections;
        public RAddressCollection AddressCollection
        {
            get
            {
                // Created for this terminal on first read. The change handler is attached before
                // Load, so any CollectionChanged raised while loading reaches it. The setter below
                // replaces the collection without attaching the handler.
                if (_AddressCollections == null)
                {
                    _AddressCollections = new RAddressCollection(this, true);
                    _AddressCollections.CollectionChanged += new NotifyCollectionChangedEventHandler(AddressCollectionsOnCollectionChanged);
                    _AddressCollections.Load();
                }
                return _AddressCollections;
            }
            set
            {
                _AddressCollections = value;
            }
        }

        private void AddressCollectionsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs Args)
        {
            // New items are subscribed first and then raise their NeedToSave notification. If that
            // arrives as a "NeedToSave" property change, AdrOnPropertyChanged rescans the
            // collection. Removed items raise theirs before they are unsubscribed, for the same
            // reason. The last line only re-announces NeedToSaveAddressCollection; its value
            // changes in AdrOnPropertyChanged.
            if (Args.NewItems != null)
                foreach (RAddress item in Args.NewItems)
                {
                    item.PropertyChanged += new PropertyChangedEventHandler(AdrOnPropertyChanged);
                    item.RaiseNeedToSavePropertyChanged();
                }
            if (Args.OldItems != null)
                foreach (RAddress item in Args.OldItems)
                {
                    item.RaiseNeedToSavePropertyChanged();
                    item.PropertyChanged -= new PropertyChangedEventHandler(AdrOnPropertyChanged);
                }
            NotifyPropertyChanged(() => NeedToSaveAddressCollection);
        }

        void AdrOnPropertyChanged(object sender, PropertyChangedEventArgs Args)
        {
            // Looks for the first address whose NeedToSave is true and stops there. An empty
            // collection, or one where no address needs saving, gives false. Other property names
            // are ignored.
            if (Args.PropertyName == "NeedToSave")
            {
                bool isNeedSave = false;
                foreach (RAddress adr in AddressCollection)
                {
                    isNeedSave = adr.NeedToSave;
                    if (isNeedSave == true)
                        break;
                }

                NeedToSaveAddressCollection = isNeedSave;
            }
        }

        private bool _needToSaveAddressCollection = false;
        public bool NeedToSaveAddressCollection
        {
            get
            {
                return _needToSaveAddressCollection;
            }
            private set
            {
                // The terminal's own NeedToSave change is raised only when the value really flips.
                // The setter is private, so only the scan above moves this flag.
                if (_needToSaveAddressCollection != value)
                {
                    _needToSaveAddressCollection = value;
                    RaiseNeedToSavePropertyChanged();
                }
            }
        }

        public RContactInfoCollection _ContactInfoCollection;
        public RContactInfoCollection ContactInfoCollection
        {
            get
            {
                // Same lazy-load and handler pattern as AddressCollection, feeding
                // NeedToSaveContactCollection.
                if (_ContactInfoCollection == null)
                {
                    _ContactInfoCollection = new RContactInfoCollection(this, true);
                    _ContactInfoCollection.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(ContactInfoCollectionOnCollectionChanged);
                    _ContactInfoCollection.Load();
                }
                return _ContactInfoCollection;
            }
            set
            {
                _ContactInfoCollection = value;
            }
        }


        private void ContactInfoCollectionOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs Args)
        {
            // Subscribes new items and raises their NeedToSave before a removed item is
            // unsubscribed, as the address handler does.
            if (Args.NewItems != null)
                foreach (RContactInfo item in Args.NewItems)
                {
                    item.PropertyChanged += new PropertyChangedEventHandler(ContOnPropertyChanged);
                    item.RaiseNeedToSavePropertyChanged();
                }
            if (Args.OldItems != null)
                foreach (RContactInfo item in Args.OldItems)
                {
                    item.RaiseNeedToSavePropertyChanged();
                    item.PropertyChanged -= new PropertyChangedEventHandler(ContOnPropertyChanged);
                }
            NotifyPropertyChanged(() => NeedToSaveContactCollection);
        }


        void ContOnPropertyChanged(object sender, PropertyChangedEventArgs Args)
        {
            // Gives true as soon as any contact needs saving; gives false for an empty collection.
            if (Args.PropertyName == "NeedToSave")
            {
                bool isNeedSave = false;
                foreach (RContactInfo con in ContactInfoCollection)
                {
                    isNeedSave = con.NeedToSave;
                    if (isNeedSave == true)
                        break;
                }

                NeedToSaveContactCollection = isNeedSave;
            }
        }

        private bool _needToSaveContactCollection = false;
        public bool NeedToSaveContactCollection
        {
            get
            {
                return _needToSaveContactCollection;
            }
            set
            {
                // Unlike the address flag, this setter is public. It raises the terminal's
                // NeedToSave change only when the value changes.
                if (_needToSaveContactCollection != value)
                {
                    _needToSaveContactCollection = value;
                    RaiseNeedToSavePropertyChanged();
                }
            }


        }

        public RObjectScheduleCollection _ScheduleCollection;
        public RObjectScheduleCollection ScheduleCollection
        {
            get
            {
                if (_ScheduleCollection == null)
                {
                    // Built with only the owner argument, unlike the address and contact
                    // collections. Otherwise it follows the same lazy pattern and feeds
                    // NeedToSaveScheduleCollection.
                    _ScheduleCollection = new RObjectScheduleCollection(this);
                    _ScheduleCollection.CollectionChanged += new NotifyCollectionChangedEventHandler(ScheduleCollectionOnCollectionChanged);
                    _ScheduleCollection.Load();
                }
                return _ScheduleCollection;
            }
            set
            {
                _ScheduleCollection = value;
            }
        }

        private void ScheduleCollectionOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs Args)
        {
            // Subscribes new items and raises their NeedToSave before a removed item is
            // unsubscribed, as the other handlers do.
            if (Args.NewItems != null)
                foreach (RObjectSchedule item in Args.NewItems)
                {
                    item.PropertyChanged += new PropertyChangedEventHandler(ScheduleOnPropertyChanged);
                    item.RaiseNeedToSavePropertyChanged();
                }
            if (Args.OldItems != null)
                foreach (RObjectSchedule item in Args.OldItems)
                {
                    item.RaiseNeedToSavePropertyChanged();
                    item.PropertyChanged -= new PropertyChangedEventHandler(ScheduleOnPropertyChanged);
                }
            NotifyPropertyChanged(() => NeedToSaveScheduleCollection);
        }

        void ScheduleOnPropertyChanged(object sender, PropertyChangedEventArgs Args)
        {
            // Gives true as soon as any schedule needs saving; gives false for an empty
            // collection.
            if (Args.PropertyName == "NeedToSave")
            {
                bool isNeedSave = false;
                foreach (RObjectSchedule sch in ScheduleCollection)
                {
                    isNeedSave = sch.NeedToSave;
                    if (isNeedSave == true)
                        break;
                }

                NeedToSaveScheduleCollection = isNeedSave;
            }
        }

        private bool _needToSaveScheduleCollection = false;
        public bool NeedToSaveScheduleCollection
        {
            get
            {
                return _needToSaveScheduleCollection;
            }
            set
            {
                // Raises the terminal's NeedToSave change only when the value changes.
                if (_needToSaveScheduleCollection != value)
                {
                    _needToSaveScheduleCollection = value;
                    RaiseNeedToSavePropertyChanged();
                }
            }
        }

        private RTerminalsCurrencyCollection _currCollection = null;
        [RValidateProperty]
        public RTerminalsCurrencyCollection CurrencyCollection
        {
            get
            {
                // Loaded on first read with no change handler attached here. NeedToSave and
                // VirtSave read the collection's own NeedToSave directly.
                if (_currCollection == null)
                {
                    _currCollection = new RTerminalsCurrencyCollection(this);
                    _currCollection.Load();
                }
                return _currCollection;
            }
            set
            {
                // Assignments are ignored until the getter has created the collection at least
                // once.
                if (_currCollection != null)
                {
                    _currCollection = value;
                    NotifyPropertyChanged(() => CurrencyCollection);
                }
            }
        }

        private void _CurrencyCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged(() => CurrencyCollection);
        }

        public override bool NeedToSave
        {
            get
            {

                // Evaluating this goes through the Workplace and CurrencyCollection getters, so it
                // can fetch the workstation and create and load the currency list. The address,
                // contact and schedule parts use the tracked flags, so those collections are not
                // loaded here.
                bool needToSave =
                    base.NeedToSave ||
                    ((Workplace != null) && (Workplace.NeedToSave)) ||
                    (CurrencyCollection.NeedToSave ||
                    NeedToSaveAddressCollection ||
                    NeedToSaveContactCollection) ||
                    NeedToSaveScheduleCollection;
                return needToSave;

            }
        }

        public static RTerminal EmptyTerminal
        {
            get
            {
                // A single shared instance with ID 0, created on first access and marked as loaded
                // through the two-argument constructor.
                if (_emptyTerminal == null)
                {
                    _emptyTerminal = new RTerminal(0, true);
                }
                return _emptyTerminal;
            }
        }
        static RTerminal()
        {

        }

        private static RTerminal _emptyTerminal;
        #endregion

        public static RTerminal GetTerminal(decimal IDTerminal)
        {
            RTerminal _term = null;
            // The as cast yields null when the factory returns something other than an RTerminal.
            _term = RBusinessObjectFactory.Current.GetObject(IDTerminal, typeof(RTerminal)) as RTerminal;
            return _term;
        }

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // RWorkstation.Empty is replaced with null, which sets OfficeId to null. The
            // placeholder is therefore never saved, and the terminal stores no office.
            if (Workplace == RWorkstation.Empty)
            {
                Workplace = null;
            }

            if ((Workplace != null) && (Workplace.NeedToSave))
            {
                IWorkstation newWorkplace = Workplace;
                // A new workplace is named after TerminalId and gets the firm's ID, as text, for
                // BankCode before its first save.
                if (Workplace.New)
                {
                    newWorkplace.WorkPlaceName = TerminalId;
                    newWorkplace.BankCode = Firm.ID.ToString();
                }
                newWorkplace.Save(pConnection);
                // Reassigning runs the Workplace setter, which copies the workplace's ID as it
                // stands after the save into OfficeId. This happens before base.VirtSave writes
                // the terminal row.
                Workplace = newWorkplace;
            }

            base.VirtSave(pConnection);

            // The currency, address, contact and schedule collections are each saved after the
            // terminal row, on the same connection, and only when they report pending changes.
            if (CurrencyCollection.NeedToSave)
            {
                CurrencyCollection.Save(pConnection);
            }

            if (NeedToSaveAddressCollection)
            {
                AddressCollection.Save(pConnection);
            }

            if (NeedToSaveContactCollection)
            {
                ContactInfoCollection.Save(pConnection);
            }

            if (NeedToSaveScheduleCollection)
            {
                ScheduleCollection.Save(pConnection);
            }
        }

        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            // Starts from the base checks and adds to them by property name. Property names not
            // listed keep the base result unchanged.
            IErrorCollection errors = base.VirtCheckValue(propName, propValue);
            switch (propName)
            {
                case "Firm":
                    {
                        // The as cast makes a null value or a value of another type count as
                        // missing, so both produce the required-value error.
                        IFirm firm = propValue as IFirm;
                        if (firm == null)
                        {
                            errors.Add(new RError("TEXT", String.Format("Для обязательного атрибута '{0}' должно быть установлено значение", "Фирма")));
                        }
                        break;
                    }

                case "AuthServiceCenter":
                    {
                        // Only a null check here; any non-null value passes.
                        if (propValue == null)
                        {
                            errors.Add(new RError("TEXT", String.Format("Для обязательного атрибута '{0}' должно быть установлено значение", "Авторизационный процессор")));
                        }
                        break;
                    }

                case "TypeTerminal":
                    {
                        // A null value or one that is not an RTypeTerminal produces the
                        // required-value error.
                        RTypeTerminal typeTerm = propValue as RTypeTerminal;
                        if (typeTerm == null)
                        {
                            errors.Add(new RError("TEXT", String.Format("Для обязательного атрибута '{0}' должно быть установлено значение", "Тип терминала")));
                        }
                        break;
                    }

                case "POSDataCode":
                    {
                        // A null value or one that is not a POSDataCode produces the
                        // required-value error.
                        POSDataCode posCode = propValue as POSDataCode;
                        if (posCode == null)
                        {
                            errors.Add(new RError("TEXT", String.Format("Для обязательного атрибута '{0}' должно быть установлено значение", "Тип POS Data Code")));
                        }
                        break;
                    }

                case "CurrencyCollection":
                    {
                        RTerminalsCurrencyCollection currCol = propValue as RTerminalsCurrencyCollection;
                        // A missing list and an empty list, with Count 0, are both caught. Either
                        // case gives an RWarning rather than an RError.
                        if ((currCol == null) || (currCol.Count < 1))
                        {
                            errors.Add(new RWarning("TEXT", "Рекомендуется задать список поддерживаемых валют для терминала"));
                        }
                        break;
                    }
            }
            return errors;
        }

    }
}
