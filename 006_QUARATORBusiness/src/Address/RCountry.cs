/*
 * Represents a country record for the business object factory, which is marked cacheable.
 * Attributes map each persisted property to a column and a procedure parameter, and the class
 * names the procedures that load and save it. Every mapped getter calls CheckLoad before reading
 * its backing field, while setters write the field and raise a change notification. Currency is
 * resolved on demand from a stored numeric currency ID. A single decimal of flag bits is exposed
 * both as a flags enum and as eight boolean properties. Static members give a shared empty
 * placeholder, the resident country taken from bank configuration, and lookup by ID.
 */
using System;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Money;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Attributes;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Address
{
    /// <summary>
    /// Name is read from one column and saved through its own parameter. ID goes in when loading
    /// and both in and out when saving. New is sent only on save.
    /// </summary>
    [RSavedClassProperty("B78CNNN", "p_sCNNN", "Name")]
	[RSavedClassProperty("p_nCNTR", "ID", LoadOraType = DbParameterType.Number, LoadDirection = System.Data.ParameterDirection.Input, SavedOraType = DbParameterType.Number, SavedDirection = System.Data.ParameterDirection.InputOutput)]
	[RSavedClassProperty("", "p_bNew", "New", SavedOraType = DbParameterType.Number, SavedDirection = System.Data.ParameterDirection.Input)]

    /// <summary>
    /// Страна
    /// </summary>
    [RSavedProcedure("ADRESS.Countries_SaveCRS")]
    [RLoadProcedure("ADRESS.Countries_GetCRS", AutoAddErrorParam = false)]
    [RBusinessFactoryCacheable]
    public class RCountry : RObject, QUARATOR.Business.Address.ICountry
	{
        /// <summary>
        /// Stays null until the first Empty access, then holds the one shared placeholder that
        /// every later call returns.
        /// </summary>
        private static RCountry m_Empty;

        /// <summary>
        /// Пустой объект
        /// </summary>
        public static new RCountry Empty
        {
            get
            {
                RCountry currency = m_Empty;
                // On first use this builds a country with ID 0 and a display name, takes it out of
                // edit mode and stores it, so all callers share the same instance.
                if(currency == null)
                {
                    currency = new RCountry(0m, "<Не задано>");
                    currency.IsEditMode = false;
                    m_Empty = currency;
                }
                return currency;
            }
        }

        private string m_FullName;
        /// <summary>
        /// Полное наименование
        /// </summary>
        [RSavedProperty("b78cnfn", "p_sCNFN")]
        [RValidateProperty]
        public string FullName
        {
            get
            {
                // Every mapped getter in this class makes this CheckLoad call before returning its
                // field; the setters write the field directly without it.
                CheckLoad();
                return m_FullName;
            }
            set
            {
                m_FullName = value;
                // The string passed here must match the property name, or bindings listening for
                // FullName changes will not react.
                NotifyPropertyChanged("FullName");
            }
        }

        /// <summary>
        /// Once set, this cache is never reassigned, so every later ResidentCountry call returns
        /// the same object.
        /// </summary>
        static RCountry resCntr;
        public static RCountry ResidentCountry
        {
            get
            {
                if (resCntr == null)
                {
                    // The configured value is cast to decimal and passed to GetCountry. If the
                    // factory yields null, resCntr stays null and the next access repeats the
                    // configuration read.
                    decimal cntr = (decimal)REnvironment.Current.BankConfigReader.GetNumberValue(2, "RESCNTR");
                    resCntr = GetCountry(cntr);
                }
                return resCntr;
            }
        }

        private string m_EngName;
        /// <summary>
        /// Полное англоязычное наименование
        /// </summary>
        [RSavedProperty("b78cntn", "p_sCNTN")]
        [RValidateProperty]
        public string EngName
        {
            get
            {
                CheckLoad();
                return m_EngName;
            }
            set
            {
                m_EngName = value;
                NotifyPropertyChanged("EngName");
            }
        }

        private string m_ShortName;
        /// <summary>
        /// Краткое наименование страны
        /// </summary>
        [RSavedProperty("b78cccr", "p_sCCCR")]
        [RValidateProperty]
        public string ShortName
        {
            get
            {
                CheckLoad();
                return m_ShortName;
            }
            set
            {
                m_ShortName = value;
                NotifyPropertyChanged("ShortName");
            }
        }

        /// <summary>
        /// m_Currency caches the resolved currency object, and m_CURC holds the raw ID that
        /// CurrencyID saves. CurrencyID is private, so callers change the currency through the
        /// Currency setter, which updates both fields together.
        /// </summary>
        private ICurrency m_Currency;
        private decimal m_CURC;
        /// <summary>
        /// Регистрационный номер валюты данного государства
        /// </summary>
        [RSavedProperty("b78curc", "p_nCURC")]
        private decimal CurrencyID
        {
            get
            {
                CheckLoad();
                return m_CURC;
            }
            set
            {
                m_CURC = value;
                NotifyPropertyChanged("CurrencyID");
            }
        }

        /// <summary>
        /// Валюта
        /// </summary>
        public ICurrency Currency
        {
            get
            {
                CheckLoad();
                // The currency is resolved only while the cache is empty. A nonzero ID is looked
                // up through RCurrency.GetCurrency, and an ID of 0 gives RCurrency.Empty. The
                // result stays cached until the setter replaces it.
                if (m_Currency == null)
                {
                    if (CurrencyID != 0)
                    {
                        m_Currency = QUARATOR.Business.Money.RCurrency.GetCurrency(CurrencyID);
                    }
                    else
                    {
                        m_Currency = QUARATOR.Business.Money.RCurrency.Empty;
                    }
                }
                return m_Currency;
            }
            set
            {
                m_Currency = value;
                // Copying the ID keeps the saved currency parameter in step with the new object.
                // CurrencyID raises its own notification before Currency raises one.
                CurrencyID = value.ID;
                NotifyPropertyChanged("Currency");
            }
        }

		private string m_Char2CountryCode;
        /// <summary>
        /// Код двухбуквенный (буквенный)
        /// </summary>
        [RSavedProperty("b78c2cd", "p_sC2CD")]
        [RValidateProperty]
        public string Char2CountryCode
        {
            get
            {
                CheckLoad();
                return m_Char2CountryCode;
            }
            set
            {
                m_Char2CountryCode = value;
                NotifyPropertyChanged("Char2CountryCode");
            }
        }
		
		private string m_RegionCode;
		[RSavedProperty("b78crec", "p_sCREC")] 
        public string RegionCode
		{ 
		    get 
            {
                CheckLoad();
                return m_RegionCode;
            } 
		    set
            {
                m_RegionCode = value;
                NotifyPropertyChanged("RegionCode");
            } 
        }
		
		private decimal m_ArchData;
		[RSavedProperty("b78_arh", "p_nArh")] 
        public decimal ArchData
		{ 
		    get 
            {
                CheckLoad();
                return m_ArchData;
            } 
		    set
            {
                m_ArchData = value;
                NotifyPropertyChanged("ArchData");
            } 
        }
		
		/// <summary>
		/// This raw decimal is the value that gets saved. CountryExtSetting and IsBit0 to IsBit7
		/// below all read and rewrite this same field.
		/// </summary>
		private decimal m_CountrySettingBit;
		[RSavedProperty("b78naco", "p_nNACO")] 
        public decimal CountrySettingBit
		{ 
		    get 
            {
                CheckLoad();
                return m_CountrySettingBit;
            } 
		    set
            {
                m_CountrySettingBit = value;
                NotifyPropertyChanged("CountrySettingBit");
            } 
        }

		/// <summary>
		/// Each member is one bit of CountrySettingBit, so values combine. For example, a stored 5
		/// is Bit0 (0x01) plus Bit2 (0x04). NoBits, 0, carries NoDisplay.
		/// </summary>
		[Flags]
		public enum RCountryExtSetting
		{
			[NoDisplay]
			NoBits = 0,
			[DisplayString("Не участвует в противодействии легализации преступных доходов")]
			Bit0 = 0x01,
			[DisplayString("Включено в список государств ФАТФ")]
			Bit1 = 0x02,
			[DisplayString("Государство с повышенным уровнем коррупции")]
			Bit2 = 0x04,
			[DisplayString("В отношении государства применяются специальные экономические меры")]
			Bit3 = 0x08,
			[DisplayString("В отношении государства применяются санкции ООН")]
			Bit4 = 0x10,
			[DisplayString("Государство со свободным оборотом наркотических веществ")]
			Bit5 = 0x20,
			[DisplayString("Государство отнесено к группе с высокой террорист. деятельностью")]
			Bit6 = 0x40,
			[DisplayString("В государстве (на территории) незаконно производятся или переправляются наркотические вещества")]
			Bit7 = 0x80
		}
		public RCountryExtSetting CountryExtSetting
		{
			get
			{
				CheckLoad();
				// The decimal is cast straight to the enum, so a stored 9 reads as Bit0 | Bit3.
				return (RCountryExtSetting)m_CountrySettingBit;
			}
			set
			{
				// This writes the backing field with no notification of its own. The IsBit setters
				// raise theirs after assigning through here.
				m_CountrySettingBit = (decimal)value;
			}
		}
		/// <summary>
		/// IsBit0 to IsBit7 share one pattern. The getter tests its flag in CountryExtSetting with
		/// BitUtility.BitGet. The setter passes the current flags, its flag and the new value to
		/// BitUtility.SetFlag, stores the result back through CountryExtSetting and notifies its
		/// own name.
		/// </summary>
		public bool IsBit0
		{
			get
			{
				CheckLoad();
				return BitUtility.BitGet(CountryExtSetting, RCountryExtSetting.Bit0);
			}
			set
			{
				CountryExtSetting = BitUtility.SetFlag(CountryExtSetting, RCountryExtSetting.Bit0, value);
				NotifyPropertyChanged(()=>IsBit0);
			}
		}
		public bool IsBit1
		{
			get
			{
				CheckLoad();
				return BitUtility.BitGet(CountryExtSetting, RCountryExtSetting.Bit1);
			}
			set
			{
				CountryExtSetting = BitUtility.SetFlag(CountryExtSetting, RCountryExtSetting.Bit1, value);
				NotifyPropertyChanged(()=>IsBit1);
			}
		}
		public bool IsBit2
		{
			get
			{
				CheckLoad();
				return BitUtility.BitGet(CountryExtSetting, RCountryExtSetting.Bit2);
			}
			set
			{
				CountryExtSetting = BitUtility.SetFlag(CountryExtSetting, RCountryExtSetting.Bit2, value);
				NotifyPropertyChanged(()=>IsBit2);
			}
		}
		public bool IsBit3
		{
			get
			{
				CheckLoad();
				return BitUtility.BitGet(CountryExtSetting, RCountryExtSetting.Bit3);
			}
			set
			{
				CountryExtSetting = BitUtility.SetFlag(CountryExtSetting, RCountryExtSetting.Bit3, value);
				NotifyPropertyChanged(()=>IsBit3);
			}
		}
		public bool IsBit4
		{
			get
			{
				CheckLoad();
				return BitUtility.BitGet(CountryExtSetting, RCountryExtSetting.Bit4);
			}
			set
			{
				CountryExtSetting = BitUtility.SetFlag(CountryExtSetting, RCountryExtSetting.Bit4, value);
				NotifyPropertyChanged(()=>IsBit4);
			}
		}
		public bool IsBit5
		{
			get
			{
				CheckLoad();
				return BitUtility.BitGet(CountryExtSetting, RCountryExtSetting.Bit5);
			}
			set
			{
				CountryExtSetting = BitUtility.SetFlag(CountryExtSetting, RCountryExtSetting.Bit5, value);
				NotifyPropertyChanged(()=>IsBit5);
			}
		}
		public bool IsBit6
		{
			get
			{
				CheckLoad();
				return BitUtility.BitGet(CountryExtSetting, RCountryExtSetting.Bit6);
			}
			set
			{
				CountryExtSetting = BitUtility.SetFlag(CountryExtSetting, RCountryExtSetting.Bit6, value);
				NotifyPropertyChanged(()=>IsBit6);
			}
		}
		public bool IsBit7
		{
			get
			{
				CheckLoad();
				return BitUtility.BitGet(CountryExtSetting, RCountryExtSetting.Bit7);
			}
			set
			{
				CountryExtSetting = BitUtility.SetFlag(CountryExtSetting, RCountryExtSetting.Bit7, value);
				NotifyPropertyChanged(()=>IsBit7);
			}
		}
		
		/// <summary>
		/// Empty uses this constructor to build its placeholder with a fixed ID and name. The
		/// one-argument form passes String.Empty as the name.
		/// </summary>
		internal RCountry(decimal id, string name) : base(id, name)
		{
		}
		internal RCountry(decimal id) : this(id, String.Empty)
		{
		}
		
        /// <summary>
        /// bNew goes to the base constructor, and the parameterless constructor passes false.
        /// </summary>
        public RCountry(bool bNew) : base(bNew)
        {
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public RCountry() : this(false)
        {
            
        }

        /// <summary>
        /// Text fields are set through their properties, so they raise notifications. The currency
        /// cache and its ID are cleared directly, so Currency resolves to RCurrency.Empty until a
        /// nonzero ID is set. The object is then tagged with the Country type ID.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            EngName = String.Empty;
            ShortName = String.Empty;
            m_Currency = null;
            m_CURC = 0;
            SetTypeID(RObjectStandardTypes.Country);
        }

        /// <summary>
        /// This asks the factory for the object with this ID and type. The as-cast returns null
        /// when the factory returns null or something other than an RCountry.
        /// </summary>
        public static Address.RCountry GetCountry(decimal nCNTR)
        {
            Address.RCountry b = null;
            b = RBusinessObjectFactory.Current.GetObject(nCNTR, typeof(QUARATOR.Business.Address.RCountry)) as QUARATOR.Business.Address.RCountry;
            return b;
        }

    }
}
