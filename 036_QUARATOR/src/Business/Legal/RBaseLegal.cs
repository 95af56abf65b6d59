/*
 * Holds the data of a legal person as a business object and declares, through attributes, the
 * load, save and delete procedures and the procedure parameter each persisted property maps to.
 * Nearly every getter calls base.CheckLoad() before returning its backing field, and most setters
 * raise a change notification. Several properties are views over one stored value: four boolean
 * flags are characters inside the fixed-width JRFL string, and the many Is* flags are bits of the
 * decimal ActivityWayD, grouped into bank, payment-system and individual categories. Setting a
 * country, a category or a bank-type flag cascades into Resident, INN, KFHD, Bank, Client and the
 * individual-type bits, so the order of those setters matters. Bank, classifier and department
 * references are resolved on demand from collections, factories or adapters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Business.Core;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Address;
using QUARATOR.Common;
using QUARATOR.Business.Money;
using QUARATOR.Collection;
using QUARATOR.Business.Client;
using QUARATOR.Core;
using QUARATOR.BusinessFactory;
using System.Reflection;
using QUARATOR.Core.Metadata.Reflection;

namespace QUARATOR.Business.Legal
{
    // Class-level saved properties bind inherited members (New, TypeID, Name, ApplicationStateID
    // and ID) and context values to procedure parameters. ID is an input on load and an
    // InputOutput parameter on save, which lets the save procedure hand a value back through
    // p_nJPID.
    [RSavedClassProperty("", "p_bNew", "New", SavedOraType = DbParameterType.NUMBER, SavedDirection = System.Data.ParameterDirection.Input)]
    [RDeleteProcedure("LEGAL.DeleteLegal")]
    [RLoadProcedure("LEGAL.getLegalCRS")]

    #region savedProperties
    [RSavedClassProperty("", "p_nTPID", "TypeID", DeleteName = "", SavedOraType = DbParameterType.NUMBER, SavedDirection = System.Data.ParameterDirection.Input)]
    [RSavedClassProperty("t84jpnm", "p_sJPNM", "Name")]
    [RSavedClassProperty("t84stat", "p_nSTAT", "ApplicationStateID")]
    [RContextParameter(RContextParameter.OPID, "p_nOPID")]
    [RContextParameter(RContextParameter.SEID, "p_nSEID")]
    [RContextParameter(RContextParameter.PHID, "p_nPHID")]
    [RSavedClassProperty("p_nJPID", "ID", LoadOraType = DbParameterType.NUMBER, LoadDirection = System.Data.ParameterDirection.Input, SavedOraType = DbParameterType.NUMBER, SavedDirection = System.Data.ParameterDirection.InputOutput)]

    #endregion
    [RSavedProcedure("LEGAL.SaveLegal")]
    public class RBaseLegal : RBusinessObject<RLegalPersonStates>
    {
        /// <summary>
        /// Backs BankId; it is written both by the BankId setter and directly by the Bank setter.
        /// </summary>
        private decimal? _bankId;

        /// <summary>
        /// Protected and persisted; callers outside the class hierarchy change it only through
        /// Bank.
        /// </summary>
        [RSavedProperty("t84sbcd", "p_nSBCD")]
        protected decimal? BankId
        {
            get
            {
                // CheckLoad runs before the field is read, so whatever loading the base class
                // performs happens first; the getters below repeat this pattern.
                base.CheckLoad();
                return _bankId;
            }
            set
            {
                _bankId = value;
                RaisePropertyChanged(() => this.BankId);
            }
        }

        private IBank _bank;

        [RValidateProperty()]
        public IBank Bank
        {
            get
            {
                // Null and zero both mean no bank: the cached object is dropped and null returned.
                // Otherwise the bank is fetched by ID once and reused on later reads until BankId
                // becomes null or zero.
                if (!BankId.HasValue || BankId == 0)
                    _bank = null;
                else
                    if (_bank == null)
                    _bank = RBank.GetBank(BankId.Value);
                return _bank;

            }
            set
            {
                // The setter writes _bankId directly, so only the Bank notification is raised, not
                // BankId's; assigning null clears the stored ID.
                _bank = value;
                if (_bank == null)
                    _bankId = null;
                else
                    _bankId = _bank.ID;
                RaisePropertyChanged(() => this.Bank);
            }
        }

        /// <summary>
        /// Наименование
        /// </summary>
        public string JuridicalPersonName
        {
            // Read-only alias of the inherited Name, which the class attribute maps to the p_sJPNM
            // parameter.
            get { return Name; }
        }

        private string _sShortName = string.Empty;
        [RSavedProperty("t84shnm", "p_sSHNM")]
        public string ShortName
        {
            get
            {
                base.CheckLoad();
                return _sShortName;
            }
            set
            {
                _sShortName = value;
                RaisePropertyChanged(() => ShortName);
            }
        }

        private string _sInternationalName = string.Empty;
        [RSavedProperty("t84lanm", "p_sLANM")]
        public string InternationalName
        {
            get
            {
                base.CheckLoad();
                return _sInternationalName;
            }
            set
            {
                _sInternationalName = value;
                RaisePropertyChanged(() => InternationalName);
            }
        }

        private string _sClmn = string.Empty;
        /// <summary>
        /// Saved as a VARCHAR2 of size 7 in InputOutput direction, so the save procedure can return
        /// a value through p_sCLNM.
        /// </summary>
        [RSavedProperty("t84clnm", "p_sCLNM", SavedOraType = DbParameterType.VARCHAR2, SavedDirection = System.Data.ParameterDirection.InputOutput, SavedSize = 7)]
        public string InternalNumber
        {
            get
            {
                base.CheckLoad();
                return _sClmn;
            }
            set
            {
                // Leading zeros are stripped: "000123" becomes "123" and "000" becomes an empty
                // string. A null value throws NullReferenceException here.
                _sClmn = value.TrimStart(new char[] { '0' });
                RaisePropertyChanged(() => InternalNumber);
            }
        }

        private IStandardCollectionItem objInnMask;

        /// <summary>
        /// The mask is taken from the legal INN mask list only when that list has exactly one entry.
        /// Otherwise an empty item is used. Either result is cached for this object's lifetime.
        /// </summary>
        public string InnMask
        {
            get
            {
                if (objInnMask == null)
                {
                    IUserCollection collReg = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.INNMaskForLegal);
                    if (collReg.Count() == 1)
                    {
                        objInnMask = collReg[0];
                    }
                    else
                    {
                        objInnMask = new RStandardCollectionItem();
                    }
                }
                return objInnMask.Name;
            }
        }

        private string _sInn = string.Empty;
        [RValidateProperty()]
        [RSavedProperty("t84cinn", "p_sCINN")]
        public string INN
        {
            get
            {
                base.CheckLoad();
                return _sInn;
            }
            set
            {
                // Country's setter empties INN whenever a non-resident country is assigned, so a
                // foreign legal person keeps no INN.
                _sInn = value;
                RaisePropertyChanged(() => INN);
            }
        }

        private string _sCodeOfForeignOrganization;
        [RSavedProperty("t84ckio", "p_sCKIO")]
        [RValidateProperty()]
        public string CodeOfForeignOrganization
        {
            get
            {
                base.CheckLoad();
                // A null field reads as an empty string without being written back, whereas
                // BillSeries stores the empty string into its field.
                return _sCodeOfForeignOrganization ?? string.Empty;
            }
            set
            {
                // Country's setter empties this code whenever the resident country is assigned.
                _sCodeOfForeignOrganization = value;
                RaisePropertyChanged(() => CodeOfForeignOrganization);
            }
        }

        private string _sCodeOfRegistration = string.Empty;
        [RSavedProperty("t84ckpp", "p_sCKPP")]
        [RValidateProperty()]
        public string CodeOfRegistration
        {
            get
            {
                base.CheckLoad();
                return _sCodeOfRegistration;
            }
            set
            {
                _sCodeOfRegistration = value;
                RaisePropertyChanged(() => CodeOfRegistration);
                // INN listeners are notified as well, so any binding that depends on INN re-reads
                // it after this code changes.
                RaisePropertyChanged(() => INN);
            }
        }

        private decimal? _sTaxInspectorateNumber;
        [RSavedProperty("t84nain", "p_nNAIN")]
        [RValidateProperty()]
        public decimal? TaxInspectorateNumber
        {
            get
            {
                base.CheckLoad();
                return _sTaxInspectorateNumber;
            }
            set
            {
                _sTaxInspectorateNumber = value;
                RaisePropertyChanged(() => TaxInspectorateNumber);
            }
        }

        private string _sBillSeries = string.Empty;
        [RValidateProperty()]
        [RSavedProperty("t84resr", "p_sRESR")]
        public string BillSeries
        {
            get
            {
                base.CheckLoad();
                // A null field is replaced by an empty string on first read, so this getter never
                // returns null; RegHallNumber and OKVED use the same pattern.
                return _sBillSeries ?? (_sBillSeries = string.Empty);

            }
            set
            {
                _sBillSeries = value;
                RaisePropertyChanged(() => BillSeries);
            }
        }

        private decimal? _nBillNumber;
        [RValidateProperty()]
        [RSavedProperty("t84renu", "p_nRENU")]
        public decimal? BillNumber
        {
            get
            {
                base.CheckLoad();
                return _nBillNumber;
            }
            set
            {
                _nBillNumber = value;
                RaisePropertyChanged(() => BillNumber);
            }
        }

        private DateTime? _dtBillDate;
        [RValidateProperty()]
        [RSavedProperty("t84reda", "p_dtREDA")]
        public DateTime? BillDate
        {
            get
            {
                base.CheckLoad();
                return _dtBillDate;
            }
            set
            {
                _dtBillDate = value;
                RaisePropertyChanged(() => BillDate);
            }
        }

        private string _sRussianGovernmentRegistrationNumber = string.Empty;
        [RValidateProperty()]
        [RSavedProperty("t84ogrn", "p_sOGRN")]
        public string RussianGovernmentRegistrationNumber
        {
            get
            {
                base.CheckLoad();
                return _sRussianGovernmentRegistrationNumber;
            }
            set
            {
                _sRussianGovernmentRegistrationNumber = value;
                RaisePropertyChanged(() => RussianGovernmentRegistrationNumber);
            }
        }

        private string _sStateRegistrationSeries = string.Empty;
        [RSavedProperty("t84ress", "p_sRESS")]
        [RValidateProperty()]
        public string StateRegistrationSeries
        {
            get
            {
                base.CheckLoad();
                return _sStateRegistrationSeries;
            }
            set
            {
                _sStateRegistrationSeries = value;
                RaisePropertyChanged(() => StateRegistrationSeries);
            }
        }

        private string _nStateRegistrationNumber = string.Empty;
        [RSavedProperty("t84resn", "p_nRESN")]
        [RValidateProperty()]
        public string StateRegistrationNumber
        {
            get
            {
                base.CheckLoad();
                return _nStateRegistrationNumber;
            }
            set
            {
                _nStateRegistrationNumber = value;
                RaisePropertyChanged(() => StateRegistrationNumber);
            }
        }

        private DateTime? _dtStateRegistrationDate;
        [RSavedProperty("t84resd", "p_dtRESD")]
        [RValidateProperty()]
        public DateTime? StateRegistrationDate
        {
            get
            {
                base.CheckLoad();
                return _dtStateRegistrationDate;
            }
            set
            {
                _dtStateRegistrationDate = value;
                RaisePropertyChanged(() => StateRegistrationDate);
            }
        }

        private string _sRegHallNumber;
        [RValidateProperty()]
        [RSavedProperty("t84rhct", "p_sRHCT")]
        public string RegHallNumber
        {
            get
            {
                base.CheckLoad();
                return _sRegHallNumber ?? (_sRegHallNumber = string.Empty);
            }
            set
            {
                _sRegHallNumber = value;
                RaisePropertyChanged(() => RegHallNumber);
            }
        }

        private DateTime? _dRegHallDate;
        [RSavedProperty("T84RHDT", "p_dRHDT")]
        [RValidateProperty()]
        public DateTime? RegHallDate
        {
            get
            {
                base.CheckLoad();
                return _dRegHallDate;
            }
            set
            {
                _dRegHallDate = value;
                RaisePropertyChanged(() => RegHallDate);
            }
        }

        private string _sClassifierOfEnterpriseAndOrganization = string.Empty;
        [RValidateProperty()]
        [RSavedProperty("t84okpo", "p_sOKPO")]
        public string ClassifierOfEnterpriseAndOrganization
        {
            get
            {
                base.CheckLoad();
                return _sClassifierOfEnterpriseAndOrganization;
            }
            set
            {
                _sClassifierOfEnterpriseAndOrganization = value;
                RaisePropertyChanged(() => ClassifierOfEnterpriseAndOrganization);
            }
        }

        private int? _nOkpf;
        [RValidateProperty()]
        [RSavedProperty("t84okpf", "p_nOKPF")]
        public int? Okpf
        {
            get
            {
                base.CheckLoad();
                return _nOkpf;
            }
            set
            {
                _nOkpf = value;
                RaisePropertyChanged(() => Okpf);
                // ClassifierOfOrganizationalForm is derived from Okpf, so its listeners are told
                // to re-read it too.
                RaisePropertyChanged(() => ClassifierOfOrganizationalForm);
            }
        }

        public IStandardCollectionItem ClassifierOfOrganizationalForm
        {
            get
            {
                // No code means no classifier; otherwise the item whose ID equals the code is
                // looked up in the organizational-forms standard collection on every read, with no
                // caching.
                if (!Okpf.HasValue)
                    return null;
                return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.BP_CODES_PER_CLASSIFIER_OF_FORMS_OF_ORGANIZATIONAL).FindByID(Okpf.ConvertTo<int>());
            }
            set
            {
                // Writing through Okpf stores the item's ID and raises both the Okpf and the
                // classifier notifications; the classifier one is then raised once more below.
                if (value != null)
                    Okpf = value.ID;
                else
                    Okpf = null;
                RaisePropertyChanged(() => ClassifierOfOrganizationalForm);
            }
        }

        private string _sOkved;
        [RValidateProperty()]
        [RSavedProperty("t84okvd", "p_sOKVD")]
        public string OKVED
        {
            get
            {
                base.CheckLoad();
                return _sOkved ?? (_sOkved = string.Empty);
            }
            set
            {
                _sOkved = value;
                RaisePropertyChanged(() => OKVED);
            }
        }

        private int? _nOkfs;
        [RSavedProperty("t84okfs", "p_nOKFS")]
        [RValidateProperty()]
        public int? Okfs
        {
            get
            {
                base.CheckLoad();
                return _nOkfs;
            }
            set
            {
                _nOkfs = value;
                RaisePropertyChanged(() => Okfs);
                RaisePropertyChanged(() => ClassifierPatternOfOwnership);
            }
        }

        public IStandardCollectionItem ClassifierPatternOfOwnership
        {
            get
            {
                if (!Okfs.HasValue)
                    return null;
                // Same lookup pattern as ClassifierOfOrganizationalForm, against the
                // forms-of-ownership collection.
                return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.BP_CODES_PER_CLASSIFIER_OF_FORMS_OF_OWNERSHIP).FindByID(Okfs.ConvertTo<int>());
            }
            set
            {
                if (value != null)
                    Okfs = value.ID;
                else
                    Okfs = null;
                RaisePropertyChanged(() => ClassifierPatternOfOwnership);
            }
        }

        private int? _nKfhd;
        [RValidateProperty()]
        [RSavedProperty("t84kfhd", "p_nKFHD")]
        public int? KFHD
        {
            get
            {
                base.CheckLoad();
                return _nKfhd;
            }
            set
            {
                // Country's setter and IsCategoryInd's setter write _nKfhd directly with 15 and
                // 16, bypassing this setter and its notifications.
                _nKfhd = value;
                RaisePropertyChanged(() => KFHD);
                RaisePropertyChanged(() => FinancialEconomicActivity);
            }
        }

        public IStandardCollectionItem FinancialEconomicActivity
        {
            get
            {
                if (KFHD == null)
                    return null;
                // Looked up on each read by the converted KFHD value in the CB_SECTOR_NUMBERS
                // collection.
                return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.CB_SECTOR_NUMBERS).FindByID(KFHD.ConvertTo<int>());
            }
            set
            {
                // Unlike the other classifier setters, this one writes _nKfhd directly, so only
                // FinancialEconomicActivity is announced, not KFHD.
                if (value != null)
                    _nKfhd = value.ID;
                else
                    _nKfhd = null;
                RaisePropertyChanged(() => FinancialEconomicActivity);
            }
        }

        private IDepartment _objBankDepartment;
        public IDepartment BankDepartment
        {
            get
            {
                // Resolved once and cached. For a saved object (ID above zero) an adapter looks up
                // the owning department ID by this object's ID; a positive OWID loads that
                // department, anything else creates a new one. An object with ID zero or below
                // always gets a new one.
                if (_objBankDepartment == null)
                {
                    if (ID > 0)
                    {
                        RGetDepartmentByJPIDAdapter objDep = new RGetDepartmentByJPIDAdapter(ID);
                        objDep.Execute();

                        if (objDep.OWID > 0)
                        {
                            // The factory result is cast with as, so a type mismatch yields null;
                            // a null result is not cached and the next read repeats the whole
                            // lookup.
                            _objBankDepartment = RBusinessObjectFactory.Current.GetObject(objDep.OWID, typeof(IDepartment)) as IDepartment;
                            if (_objBankDepartment != null)
                                _objBankDepartment.Load();
                        }
                        else
                        {
                            // A created department is flagged New and starts in APPROVED status;
                            // the same setup is used below for objects that have no ID yet.
                            _objBankDepartment = RBusinessObjectFactory.Current.CreateObject(typeof(IDepartment)) as IDepartment;
                            if (_objBankDepartment != null)
                            {
                                _objBankDepartment.New = true;
                                _objBankDepartment.Status = RDepartmentStatus.APPROVED;
                            }
                        }
                    }
                    else
                    {
                        _objBankDepartment = RBusinessObjectFactory.Current.CreateObject(typeof(IDepartment)) as IDepartment;
                        if (null != _objBankDepartment)
                        {
                            _objBankDepartment.New = true;
                            _objBankDepartment.Status = RDepartmentStatus.APPROVED;
                        }
                    }
                }

                return _objBankDepartment;
            }
            set
            {
                _objBankDepartment = value;
                RaisePropertyChanged(() => BankDepartment);
            }
        }

        private decimal? _nTag;
        [RSavedProperty("t84tago", "p_nTAGO")]
        public decimal? Tag
        {
            get
            {
                base.CheckLoad();
                return _nTag;
            }
            set
            {
                // Tag's setter raises no notification; only AccessTag's setter does, and it also
                // writes _nTag directly.
                _nTag = value;
            }
        }

        public IStandardCollectionItem AccessTag
        {
            get
            {
                // Looked up afresh on each read in the BP_ASSUSS_USER user collection by the
                // converted Tag value.
                return RUserCollectionPull.GetUserCollection(RUserCollectionTypes.BP_ASSUSS_USER).FindByID(Tag.ConvertTo<int>());
            }
            set
            {
                if (value != null)
                    _nTag = value.ID;
                else
                    _nTag = null;
                RaisePropertyChanged(() => AccessTag);

            }
        }

        /// <summary>
        /// Holds the fixed-width flag string: position 0 is 'A' for shareholder, 1 is 'I' for
        /// insider, 2 is 'R' for non-resident and 3 is 'F' for affiliated; other positions are kept
        /// as they are by the flag setters.
        /// </summary>
        private string _sJrfl = string.Empty;

        [RSavedProperty("t84jrfl", "p_sJRFL")]
        protected virtual string JRFL
        {
            get
            {
                base.CheckLoad();
                // An empty or null field becomes one space and is then padded to 15, so a fresh
                // object reads as fifteen spaces and the Substring calls below have at least 15
                // characters to work with. PadRight does not truncate, so a longer stored value
                // keeps its length.
                if (string.IsNullOrEmpty(_sJrfl))
                {
                    _sJrfl = " ";
                }
                return _sJrfl.PadRight(15);
            }
            set
            {
                // Values are padded to at least 15 characters on write as well; a null value
                // throws NullReferenceException.
                _sJrfl = value.PadRight(15);
                RaisePropertyChanged(() => JRFL);
            }
        }
        public bool Shareholder
        {
            get
            {
                // The comparison goes through ToUpper, so a stored lowercase 'a' also counts as
                // shareholder.
                return JRFL.Substring(0, 1).ToUpper() == "A";
            }
            set
            {
                if (value)
                {
                    // The rest of the string is kept: setting true on fifteen spaces gives "A"
                    // followed by fourteen spaces.
                    JRFL = "A" + JRFL.Substring(1);
                }
                else
                {
                    JRFL = " " + JRFL.Substring(1);
                }
                RaisePropertyChanged(() => Shareholder);
            }
        }

        public bool Insider
        {
            get
            {
                return JRFL.Substring(1, 1).ToUpper() == "I";
            }
            set
            {
                if (value)
                {
                    // Only position 1 is replaced; for example "A" plus fourteen spaces becomes
                    // "AI" plus thirteen spaces.
                    JRFL = JRFL.Substring(0, 1) + "I" + JRFL.Substring(2);
                }
                else
                {
                    JRFL = JRFL.Substring(0, 1) + " " + JRFL.Substring(2);
                }
                RaisePropertyChanged(() => Insider);
            }
        }

        public bool Resident
        {
            get
            {
                // The sense is inverted: only an 'R' at position 2 marks a non-resident, so a
                // blank or any other character reads as resident, which is also how a new object
                // starts.
                return JRFL.Substring(2, 1).ToUpper() != "R";
            }
            set
            {
                if (value)
                {
                    JRFL = JRFL.Substring(0, 2) + " " + JRFL.Substring(3);
                }
                else
                {
                    JRFL = JRFL.Substring(0, 2) + "R" + JRFL.Substring(3);
                }
                RaisePropertyChanged(() => Resident);
            }
        }

        public bool Affiliated
        {
            get
            {
                // JRFL's getter pads to 15 characters, so the length check passes whenever the
                // value comes through that getter.
                return JRFL.Length > 3 && JRFL.Substring(3, 1).ToUpper() == "F";
            }
            set
            {
                if (value)
                {
                    JRFL = JRFL.Substring(0, 3) + "F" + JRFL.Substring(4);
                }
                else
                {
                    JRFL = JRFL.Substring(0, 3) + " " + JRFL.Substring(4);
                }
                RaisePropertyChanged(() => Affiliated);
            }
        }

        private ICountry _objCountry;
        [RSavedProperty("t84cntr", "p_nCNTR", "ID")]
        public ICountry Country
        {
            get
            {
                base.CheckLoad();
                // StdGet resolves the country from the current field, and its result is cast to
                // RCountry: a null result passes the cast, while an object of another ICountry
                // type throws InvalidCastException.
                _objCountry = (RCountry)this.StdGet(_objCountry, "Country");
                return _objCountry;
            }
            set
            {
                // A null country falls back to RCountry.ResidentCountry.
                _objCountry = value ?? RCountry.ResidentCountry;

                // Residency follows the country. The resident country sets Resident, clears the
                // foreign organization code and resets KFHD only when it holds 15; any other
                // country clears Resident and INN and forces KFHD to 15. Example: switching a
                // resident to a foreign country empties an INN that was already entered.
                if (_objCountry.ID == RCountry.ResidentCountry.ID)
                {
                    Resident = true;
                    CodeOfForeignOrganization = string.Empty;
                    if (_nKfhd == 15)
                        _nKfhd = null;
                }
                else
                {
                    Resident = false;
                    INN = string.Empty;
                    _nKfhd = 15;
                }

                // Notifications are raised for every field either branch may have touched,
                // whichever branch ran; KFHD itself is not announced because _nKfhd was written
                // directly.
                NotifyPropertyChanged(() => Resident);
                NotifyPropertyChanged(() => FinancialEconomicActivity);
                NotifyPropertyChanged(() => Country);
                NotifyPropertyChanged(() => CodeOfForeignOrganization);
                NotifyPropertyChanged(() => INN);
            }
        }

        private int? _nBasis;
        [RSavedProperty("t84aact", "p_nAACT")]
        public int? Basis
        {
            get
            {
                base.CheckLoad();
                return _nBasis;
            }
            set
            {
                _nBasis = value;
                RaisePropertyChanged(() => Basis);
                // ActivityBasis is derived from Basis, so its listeners are told to re-read it
                // too.
                RaisePropertyChanged(() => ActivityBasis);
            }
        }

        [RValidateProperty()]
        public IStandardCollectionItem ActivityBasis
        {
            get
            {
                // Looked up afresh on each read in the BP_BASIS_ACTIVITY user collection by the
                // converted Basis value.
                return RUserCollectionPull.GetUserCollection(RUserCollectionTypes.BP_BASIS_ACTIVITY).FindByID(Basis.ConvertTo<int>());
            }
            set
            {
                if (value != null)
                    Basis = value.ID;
                else
                    Basis = null;
                RaisePropertyChanged(() => ActivityBasis);
            }
        }

        private RSum _objDeclaredStatutoryFund;
        [RValidateProperty()]
        [RSavedProperty("t84focr", "p_nFOCR", "Currency.ID")]
        [RSavedProperty("t84fode", "p_nFODE", "AmountInMinimalUnit")]
        public RSum DeclaredStatutoryFund
        {
            get
            {
                base.CheckLoad();
                // An empty RSum is created on first read, so callers never get null; its
                // Currency.ID and AmountInMinimalUnit feed two separate saved parameters.
                return _objDeclaredStatutoryFund ?? (_objDeclaredStatutoryFund = new RSum());
            }
            set
            {
                _objDeclaredStatutoryFund = value;
                RaisePropertyChanged(() => DeclaredStatutoryFund);
            }
        }

        private RSum _objStatutoryFund;
        [RSavedProperty("t84fore", "p_nFORE", "AmountInMinimalUnit")]
        public RSum StatutoryFund
        {
            get
            {
                base.CheckLoad();
                // Only AmountInMinimalUnit is mapped for this sum; its currency is not saved.
                return _objStatutoryFund ?? (_objStatutoryFund = new RSum());
            }
            set
            {
                _objStatutoryFund = value;
                RaisePropertyChanged(() => StatutoryFund);
            }
        }

        private IUser _objCreator;
        /// <summary>
        /// Reference properties such as Creator, Department and Client are saved through their ID
        /// path, not as whole objects.
        /// </summary>
        [RSavedProperty("t84opri", "p_nOPRI", "ID")]
        public IUser Creator
        {
            get
            {
                base.CheckLoad();
                return _objCreator;
            }
            set
            {
                _objCreator = value;
                RaisePropertyChanged(() => Creator);
            }
        }

        private DateTime? _dtCreate;
        [RSavedProperty("t84dtst", "p_dtDTST")]
        public DateTime? CreateDate
        {
            get
            {
                base.CheckLoad();
                return _dtCreate;
            }
            set
            {
                _dtCreate = value;
                RaisePropertyChanged(() => CreateDate);
            }
        }

        private IDepartment _objDepartment;
        [RSavedProperty("t84owid", "p_nOWID", "ID")]
        public IDepartment Department
        {
            get
            {
                base.CheckLoad();
                return _objDepartment;
            }
            set
            {
                _objDepartment = value;
                RaisePropertyChanged(() => Department);
            }
        }

        private RClient _client;

        /// <summary>
        /// IsCategoryInd's setter clears Client when the individual category is switched off, and
        /// SetFin reaches that path whenever a bank-type flag remains set.
        /// </summary>
        [RSavedProperty("t84clid", "p_nCLID", "ID")]
        public RClient Client
        {
            get
            {
                base.CheckLoad();
                return _client;
            }
            set
            {
                _client = value;
                RaisePropertyChanged(() => Client);
            }
        }

        private decimal _activityWay;

        [RSavedProperty("t84jpaw", "p_sJPAW")]
        protected decimal ActivityWayD
        {
            get
            {
                base.CheckLoad();
                return _activityWay;
            }
            set
            {
                // Writing the current value again does nothing. A real change announces
                // ActivityWayD and then re-announces every validateable property through
                // NotifyValidationAtrr, so validation-bound properties are re-read.
                if (_activityWay != value)
                {
                    _activityWay = value;
                    NotifyPropertyChanged(() => ActivityWayD);
                    NotifyValidationAtrr();
                }
            }
        }
        public JuridicalPersonActivityWay ActivityWay
        {
            get
            {
                // The conversion runs from decimal to int to enum: a fraction is truncated, so 5.7
                // becomes 5, and a decimal outside the int range throws OverflowException.
                return (JuridicalPersonActivityWay)(int)ActivityWayD;
            }
            set
            {
                // Every Is* property is announced after each write, even when ActivityWayD did not
                // change, because all of them read this one value.
                ActivityWayD = (decimal)(int)value;
                NotifyPropertyChanged(() => this.IsCashServices);
                NotifyPropertyChanged(() => this.IsCalculationAgent);
                NotifyPropertyChanged(() => this.IsClientOrganization);
                NotifyPropertyChanged(() => this.IsCorrespondentBank);
                NotifyPropertyChanged(() => this.IsIndividualEntrepreneur);
                NotifyPropertyChanged(() => this.IsManagingInvestmentPartnership);
                NotifyPropertyChanged(() => this.IsLawyersLawOffice);
                NotifyPropertyChanged(() => this.IsMerchantInPaymentSystem);
                NotifyPropertyChanged(() => this.IsMoneyTransferSystem);
                NotifyPropertyChanged(() => this.IsNotaryPprivatePractice);
                NotifyPropertyChanged(() => this.IsPaymentSystemMember);
                NotifyPropertyChanged(() => this.IsProcessor);
                NotifyPropertyChanged(() => this.IsPurchaseOrSaleLoans);
                NotifyPropertyChanged(() => this.IsRecipientUtilityBills);
                NotifyPropertyChanged(() => this.IsBankCounterparty);
                NotifyPropertyChanged(() => this.IsInsuranceCompany);
                NotifyPropertyChanged(() => this.IsMember);
                NotifyPropertyChanged(() => this.IsContractor);
            }
        }

        /// <summary>
        /// Shared setter for the three bank-type flags. After the bit is written, if any bank-type
        /// bit is still set, the individual category is switched off, which also clears the four
        /// individual bits, Client and a KFHD of 16; if none is left, Bank is cleared. Example:
        /// setting IsCorrespondentBank true clears Client, and clearing the only bank flag clears
        /// Bank.
        /// </summary>
        private void SetFin(bool pval, JuridicalPersonActivityWay bit)
        {
            ActivityWay = ActivityWay.SetFlag(bit, pval);
            if (IsCategoryFin)
                IsCategoryInd = false;
            else
            {
                Bank = null;
                NotifyPropertyChanged(() => Bank);
            }
            NotifyPropertyChanged(() => IsCategoryFin);
        }
        public bool IsCalculationAgent
        {
            get
            {
                base.CheckLoad();
                // Each flag getter tests one bit of ActivityWay through BitGet.
                return ActivityWay.BitGet(JuridicalPersonActivityWay.CALCULATION_AGENT);
            }
            set
            {
                SetFin(value, JuridicalPersonActivityWay.CALCULATION_AGENT);
                NotifyPropertyChanged(() => IsCalculationAgent);
            }
        }
        public bool IsCorrespondentBank
        {
            get
            {
                base.CheckLoad();
                return ActivityWay.BitGet(JuridicalPersonActivityWay.CORRESPONDENT_BANK);
            }
            set
            {
                SetFin(value, JuridicalPersonActivityWay.CORRESPONDENT_BANK);
                NotifyPropertyChanged(() => IsCorrespondentBank);
            }
        }
        public bool IsBankCounterparty
        {
            get
            {
                base.CheckLoad();
                return ActivityWay.BitGet(JuridicalPersonActivityWay.ВANK_COUNTERPARTY);
            }
            set
            {
                SetFin(value, JuridicalPersonActivityWay.ВANK_COUNTERPARTY);
                NotifyPropertyChanged(() => IsBankCounterparty);
            }
        }
        public bool IsCashServices
        {
            get
            {
                base.CheckLoad();
                return ActivityWay.BitGet(JuridicalPersonActivityWay.CASH_SERVICES);
            }
            set
            {
                // Flags outside the bank group write their bit directly without SetFin, so they do
                // not touch Bank, Client or the other categories.
                ActivityWay = ActivityWay.SetFlag(JuridicalPersonActivityWay.CASH_SERVICES, value);
                NotifyPropertyChanged(() => IsCashServices);
            }
        }
        public bool IsClientOrganization
        {
            get
            {
                base.CheckLoad();
                return ActivityWay.BitGet(JuridicalPersonActivityWay.CLIENT_ORGANIZATION);
            }
            set
            {
                ActivityWay = ActivityWay.SetFlag(JuridicalPersonActivityWay.CLIENT_ORGANIZATION, value);
                NotifyPropertyChanged(() => IsClientOrganization);
            }
        }
        public bool IsIndividualEntrepreneur
        {
            get
            {
                base.CheckLoad();
                return ActivityWay.BitGet(JuridicalPersonActivityWay.INDIVIDUAL_ENTREPRENEUR);
            }
            set
            {
                // Setting an individual flag here does not clear bank flags or set KFHD; only
                // IsCategoryInd's setter does that.
                ActivityWay = ActivityWay.SetFlag(JuridicalPersonActivityWay.INDIVIDUAL_ENTREPRENEUR, value);
                NotifyPropertyChanged(() => IsIndividualEntrepreneur);
            }
        }
        public bool IsManagingInvestmentPartnership
        {
            get
            {
                base.CheckLoad();
                return ActivityWay.BitGet(JuridicalPersonActivityWay.MANAGING_INVESTMENT_PARTNERSHIP);
            }
            set
            {
                ActivityWay = ActivityWay.SetFlag(JuridicalPersonActivityWay.MANAGING_INVESTMENT_PARTNERSHIP, value);
                NotifyPropertyChanged(() => IsManagingInvestmentPartnership);
            }
        }
        public bool IsLawyersLawOffice
        {
            get
            {
                base.CheckLoad();
                return ActivityWay.BitGet(JuridicalPersonActivityWay.LAWYERS_LAW_OFFICE);
            }
            set
            {
                ActivityWay = ActivityWay.SetFlag(JuridicalPersonActivityWay.LAWYERS_LAW_OFFICE, value);
                NotifyPropertyChanged(() => IsLawyersLawOffice);
            }
        }
        public bool IsNotaryPprivatePractice
        {
            get
            {
                base.CheckLoad();
                return ActivityWay.BitGet(JuridicalPersonActivityWay.NOTARY_PPRIVATE_PRACTICE);
            }
            set
            {
                ActivityWay = ActivityWay.SetFlag(JuridicalPersonActivityWay.NOTARY_PPRIVATE_PRACTICE, value);
                NotifyPropertyChanged(() => IsNotaryPprivatePractice);
            }
        }
        public bool IsMerchantInPaymentSystem
        {
            get
            {
                base.CheckLoad();
                return ActivityWay.BitGet(JuridicalPersonActivityWay.MERCHANT_IN_PAYMENT_SYSTEM);
            }
            set
            {
                ActivityWay = ActivityWay.SetFlag(JuridicalPersonActivityWay.MERCHANT_IN_PAYMENT_SYSTEM, value);
                NotifyPropertyChanged(() => IsMerchantInPaymentSystem);
            }
        }
        public bool IsMoneyTransferSystem
        {
            get
            {
                base.CheckLoad();
                return ActivityWay.BitGet(JuridicalPersonActivityWay.MONEY_TRANSFER_SYSTEM);
            }
            set
            {
                ActivityWay = ActivityWay.SetFlag(JuridicalPersonActivityWay.MONEY_TRANSFER_SYSTEM, value);
                NotifyPropertyChanged(() => IsMoneyTransferSystem);
            }
        }
        public bool IsPaymentSystemMember
        {
            get
            {
                base.CheckLoad();
                return ActivityWay.BitGet(JuridicalPersonActivityWay.PAYMENT_SYSTEM_MEMBER);
            }
            set
            {
                ActivityWay = ActivityWay.SetFlag(JuridicalPersonActivityWay.PAYMENT_SYSTEM_MEMBER, value);
                NotifyPropertyChanged(() => IsPaymentSystemMember);
                // The payment-system category is derived from this bit, so IsCategoryPs is
                // announced too.
                NotifyPropertyChanged(() => IsCategoryPs);
            }
        }
        public bool IsProcessor
        {
            get
            {
                base.CheckLoad();
                return ActivityWay.BitGet(JuridicalPersonActivityWay.PROCESSOR);
            }
            set
            {
                ActivityWay = ActivityWay.SetFlag(JuridicalPersonActivityWay.PROCESSOR, value);
                NotifyPropertyChanged(() => IsProcessor);
                NotifyPropertyChanged(() => IsCategoryPs);
            }
        }
        public bool IsPurchaseOrSaleLoans
        {
            get
            {
                base.CheckLoad();
                return ActivityWay.BitGet(JuridicalPersonActivityWay.PURCHASE_OR_SALE_LOANS);
            }
            set
            {
                ActivityWay = ActivityWay.SetFlag(JuridicalPersonActivityWay.PURCHASE_OR_SALE_LOANS, value);
                NotifyPropertyChanged(() => IsPurchaseOrSaleLoans);
            }
        }
        public bool IsRecipientUtilityBills
        {
            get
            {
                base.CheckLoad();
                return ActivityWay.BitGet(JuridicalPersonActivityWay.RECIPIENT_UTILITY_BILLS);
            }
            set
            {
                ActivityWay = ActivityWay.SetFlag(JuridicalPersonActivityWay.RECIPIENT_UTILITY_BILLS, value);
                NotifyPropertyChanged(() => IsRecipientUtilityBills);
            }
        }
        public bool IsInsuranceCompany
        {
            get
            {
                base.CheckLoad();
                return ActivityWay.BitGet(JuridicalPersonActivityWay.INSURANCE_COMPANY);
            }
            set
            {
                ActivityWay = ActivityWay.SetFlag(JuridicalPersonActivityWay.INSURANCE_COMPANY, value);
                NotifyPropertyChanged(() => IsInsuranceCompany);
            }
        }
        public bool IsMember
        {
            get
            {
                base.CheckLoad();
                return ActivityWay.BitGet(JuridicalPersonActivityWay.MEMBER);
            }
            set
            {
                ActivityWay = ActivityWay.SetFlag(JuridicalPersonActivityWay.MEMBER, value);
                NotifyPropertyChanged(() => IsMember);
            }
        }
        public bool IsContractor
        {
            get
            {
                base.CheckLoad();
                return ActivityWay.BitGet(JuridicalPersonActivityWay.CONTRACTOR);
            }
            set
            {
                ActivityWay = ActivityWay.SetFlag(JuridicalPersonActivityWay.CONTRACTOR, value);
                NotifyPropertyChanged(() => IsContractor);
            }
        }

        public bool IsCategoryNoFin
        {
            get
            {
                // True only when none of the bank, payment-system or individual groups has a bit
                // set; it has no setter and raises no notification itself.
                return !(IsCategoryFin || IsCategoryPs || IsCategoryInd);
            }
        }

        public bool IsCategoryFin
        {
            get
            {
                // Any one of the three bank-type bits puts the object in the bank category.
                return (ActivityWay.BitGet(JuridicalPersonActivityWay.ВANK_COUNTERPARTY) ||
                        ActivityWay.BitGet(JuridicalPersonActivityWay.CORRESPONDENT_BANK) ||
                        ActivityWay.BitGet(JuridicalPersonActivityWay.CALCULATION_AGENT));
            }
        }
        public bool IsCategoryPs
        {
            get
            {
                // Any one of these four bits puts the object in the payment-system category.
                return (ActivityWay.BitGet(JuridicalPersonActivityWay.PROCESSOR) ||
                        ActivityWay.BitGet(JuridicalPersonActivityWay.PAYMENT_SYSTEM_MEMBER) ||
                        ActivityWay.BitGet(JuridicalPersonActivityWay.MERCHANT_IN_PAYMENT_SYSTEM) ||
                        ActivityWay.BitGet(JuridicalPersonActivityWay.MONEY_TRANSFER_SYSTEM));
            }
        }
        public bool IsCategoryInd
        {
            get
            {
                // Any one of the four individual bits puts the object in the individual category;
                // the setter below switches the whole category.
                return (ActivityWay.BitGet(JuridicalPersonActivityWay.LAWYERS_LAW_OFFICE) ||
                        ActivityWay.BitGet(JuridicalPersonActivityWay.INDIVIDUAL_ENTREPRENEUR) ||
                        ActivityWay.BitGet(JuridicalPersonActivityWay.NOTARY_PPRIVATE_PRACTICE) ||
                        ActivityWay.BitGet(JuridicalPersonActivityWay.MANAGING_INVESTMENT_PARTNERSHIP));
            }
            set
            {
                if (value)
                {
                    // Turning the category on sets KFHD to 16, picks an individual type if none is
                    // set yet, and clears the bank group and Bank.
                    _nKfhd = 16;
                    NotifyPropertyChanged(() => FinancialEconomicActivity);
                    // An existing individual type is kept; only the empty case (0) defaults to
                    // INDIVIDUAL_ENTREPRENEUR.
                    if (IndType == 0)
                        IndType = RLegalIndTypes.INDIVIDUAL_ENTREPRENEUR;
                    // The bank-type flags are cleared together on ActivityWay, bypassing SetFin,
                    // so the individual category is not switched back off. Bank is cleared below.
                    ActivityWay = ActivityWay.SetFlag(JuridicalPersonActivityWay.ВANK_COUNTERPARTY, false);
                    ActivityWay = ActivityWay.SetFlag(JuridicalPersonActivityWay.CALCULATION_AGENT, false);
                    ActivityWay = ActivityWay.SetFlag(JuridicalPersonActivityWay.CORRESPONDENT_BANK, false);
                    NotifyPropertyChanged(() => IsCategoryFin);
                    Bank = null;
                    NotifyPropertyChanged(() => Bank);
                }
                else
                {
                    // Turning the category off resets KFHD only if it still holds 16, so a value
                    // chosen elsewhere is kept. It then clears all four individual bits through
                    // IndType and drops Client.
                    if (_nKfhd == 16)
                    {
                        _nKfhd = null;
                        NotifyPropertyChanged(() => FinancialEconomicActivity);
                    }
                    IndType = 0;
                    Client = null;
                    NotifyPropertyChanged(() => Client);

                }
                NotifyPropertyChanged(() => IsCategoryInd);
            }
        }

        public RLegalIndTypes IndType
        {
            get
            {
                // Checked in a fixed priority, so with several bits set the earliest match wins;
                // for example, notary and entrepreneur bits together report
                // NOTARY_PPRIVATE_PRACTICE. With none set the result is 0.
                if (IsLawyersLawOffice)
                    return RLegalIndTypes.LAWYERS_LAW_OFFICE;
                if (IsManagingInvestmentPartnership)
                    return RLegalIndTypes.MANAGING_INVESTMENT_PARTNERSHIP;
                if (IsNotaryPprivatePractice)
                    return RLegalIndTypes.NOTARY_PPRIVATE_PRACTICE;
                if (IsIndividualEntrepreneur)
                    return RLegalIndTypes.INDIVIDUAL_ENTREPRENEUR;
                return 0;
            }
            set
            {
                // Each case sets its own bit and clears the other three, keeping the individual
                // type exclusive; 0 or any other value clears all four. Every assignment goes
                // through ActivityWay, so the full set of flag notifications fires four times.
                switch (value)
                {
                    case RLegalIndTypes.INDIVIDUAL_ENTREPRENEUR:
                        {
                            IsIndividualEntrepreneur = true;
                            IsNotaryPprivatePractice = false;
                            IsManagingInvestmentPartnership = false;
                            IsLawyersLawOffice = false;
                            break;
                        }
                    case RLegalIndTypes.LAWYERS_LAW_OFFICE:
                        {
                            IsLawyersLawOffice = true;
                            IsNotaryPprivatePractice = false;
                            IsManagingInvestmentPartnership = false;
                            IsIndividualEntrepreneur = false;
                            break;
                        }
                    case RLegalIndTypes.MANAGING_INVESTMENT_PARTNERSHIP:
                        {
                            IsManagingInvestmentPartnership = true;
                            IsNotaryPprivatePractice = false;
                            IsLawyersLawOffice = false;
                            IsIndividualEntrepreneur = false;
                            break;
                        }
                    case RLegalIndTypes.NOTARY_PPRIVATE_PRACTICE:
                        {
                            IsNotaryPprivatePractice = true;
                            IsManagingInvestmentPartnership = false;
                            IsLawyersLawOffice = false;
                            IsIndividualEntrepreneur = false;
                            break;
                        }

                    default:
                        {
                            IsNotaryPprivatePractice = false;
                            IsManagingInvestmentPartnership = false;
                            IsLawyersLawOffice = false;
                            IsIndividualEntrepreneur = false;
                            break;
                        }
                }
                // IndType is announced only after all four bit writes have finished.
                NotifyPropertyChanged(() => IndType);
            }
        }

        private static string _maskForEnterInn;
        /// <summary>
        /// Shared across all instances. The first read caches the name of the first legal INN mask entry,
        /// or an empty string if the list is empty, and that cached value is kept for the process
        /// lifetime.
        /// </summary>
        public static string MaskForEnterINN
        {
            get
            {
                if (_maskForEnterInn == null)
                {
                    _maskForEnterInn = string.Empty;
                    IStandardCollection collReg = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.INNMaskForLegal);
                    // Unlike InnMask, which needs exactly one entry, any non-empty list supplies
                    // its first entry here.
                    if (collReg.Count > 0)
                    {
                        _maskForEnterInn = collReg[0].Name;
                    }
                }
                return _maskForEnterInn;
            }
        }
        #region Constructors



        /// <summary>
        /// Leaves all setup to the base class.
        /// </summary>
        public RBaseLegal()
        {
        }

        /// <summary>
        /// bNew is passed to the base class unchanged.
        /// </summary>
        public RBaseLegal(bool bNew)
            : base(bNew)
        {
        }

        /// <summary>
        /// Binds the object to an existing ID and type ID, with an empty string as the base's third
        /// argument.
        /// </summary>
        public RBaseLegal(decimal p_nID, long p_nTypeID)
            : base(p_nID, p_nTypeID, string.Empty)
        {
        }

        /// <summary>
        /// Copies only ID and TypeID from another object; a null p_obj throws
        /// NullReferenceException before the base constructor runs.
        /// </summary>
        public RBaseLegal(RObject p_obj)
            : base(p_obj.ID, p_obj.TypeID, string.Empty)
        {
        }


        #endregion
        protected override void Initialize()
        {
            base.Initialize();
            // A zero type ID is replaced by the juridical-person type, so objects built without a
            // type get one; a nonzero type from a constructor or subclass is kept.
            if (this.TypeID == 0)
                this.SetTypeID(RObjectStandardTypes.JURIDICALPERSON);
        }

        public void Create()
        {
            // Marks the object new, then assigns the current environment's department, which is
            // saved as p_nOWID through Department's ID.
            this.New = true;
            this.Department = REnvironment.Current.Department;
        }
        /// <summary>
        /// Caches the validateable properties for this instance after the first
        /// NotifyValidationAtrr call.
        /// </summary>
        private ICollection<PropertyInfo> _coll;
        protected void NotifyValidationAtrr()
        {
            // The list is requested for the runtime type returned by GetType, not for RBaseLegal.
            if (_coll == null)
                _coll = RValidateableObject.GetValidateableProperties(this.GetType());
            foreach (PropertyInfo pi in _coll)
                NotifyPropertyChanged(pi.Name);
        }
        /// <summary>
        /// Checks a control digit. The first plen-1 characters are parsed as a number and divided
        /// by plen-2, and the last digit of the remainder must equal the last character of pval.
        /// Example: with plen 13 and "1000000000000", 10^11 mod 11 is 10, "10" gives "0", and that
        /// matches. mess stays null on success.
        /// </summary>
        protected void RussianGovernmentRegistrationNumberCheck(string pval, int plen, out RWarning mess)
        {
            mess = null;
            decimal val;
            // pval must be at least plen-1 characters long, or Substring throws
            // ArgumentOutOfRangeException; a null pval throws NullReferenceException.
            bool pb = CommonExt.TryParseToDecimal(pval.Substring(0, plen - 1), out val);
            if (pb == true)
            {
                // plen must exceed 2, because a divisor of zero makes the decimal remainder throw
                // DivideByZeroException.
                decimal remainder = val % (plen - 2);
                string controlDigit = remainder.ToString(System.Globalization.CultureInfo.InvariantCulture);
                // For two-digit remainders this keeps the units digit: 10 gives "0" and 12 gives
                // "2".
                controlDigit = controlDigit.Length > 1 ? controlDigit.Substring(1, 1) : controlDigit;
                // The digit is compared with pval's actual last character, not the one at index
                // plen-1, so a longer pval is checked at its end.
                if (controlDigit != pval.Substring(pval.Length - 1, 1))
                {
                    mess = new RWarning("TEXT", "Несоответствие контрольному алгоритму");
                }
            }
            else
            {
                // A non-numeric prefix produces a separate warning that quotes the value.
                mess = new RWarning("TEXT", "Значение " + pval + " не преобразуется к числу");
            }
        }
        /// <summary>
        /// Weights each character except the last by its 1-based position, taking its char code
        /// minus 48, and compares the sum modulo 11 with the last character. Example: "12345678"
        /// gives 1+4+9+16+25+36+49 = 140, and 140 mod 11 is 8, which matches the final '8'.
        /// </summary>
        protected void ClassifierOfEnterpriseAndOrganizationCheck(string pval, int plen, out RWarning mess)
        {
            int mSumm = 0;
            mess = null;
            // An empty pval skips the loop and then throws ArgumentOutOfRangeException at the
            // final Substring; a null pval throws NullReferenceException.
            for (int i = 0; i < (pval.Length - 1); i++)
            {
                // Characters other than digits are not rejected here; each one adds its code minus
                // 48, times its weight.
                mSumm += (pval[i] - 48) * (i + 1);
            }
            decimal value = mSumm % 11;
            string s = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            if (s != pval.Substring(pval.Length - 1, 1))
            {
                mess = new RWarning("TEXT", "Несоответствие контрольному алгоритму");
            }
        }

        /// <summary>
        /// Hook for per-property checks: the base result is returned unchanged, so this class adds
        /// no checks of its own at this point.
        /// </summary>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            IErrorCollection coll = base.VirtCheckValue(propName, propValue);

            return coll;
        }
    }
}
