/*
 * Defines reference codes used to classify operations, plus the collections and caches that read
 * them from the database. Three entry classes share one base and differ only in the CodeType their
 * constructors set; the suspicious-code class also decides from its text whether a code is a
 * chapter. Three collections call the same stored procedure and differ only in the constant sent
 * as p_nCodeType. SuspectOperationCodesReference loads each collection on first access into a
 * static field and reuses it. RSuspectOperationCodesManager exposes those same static lists and
 * lookups through an instance.
 */
namespace QUARATOR.FinancialMonitoring.Oes
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using QUARATOR.Business.Core;
    using QUARATOR.Business.Money;
    using QUARATOR.Collection;
    using QUARATOR.Common;
    using QUARATOR.Security;
    using QUARATOR.Unity.Core;

    /// <summary>
    /// Класс R код операции
    /// </summary>
	public class RSuspectOperationRefCodeBase : RBaseObject, ISuspectOperationRefCodeBase
	{
		#region Fields

        /// <summary>
        /// Holds the stored TYPE value as a decimal; CodeType converts it to and from the enum
        /// through int.
        /// </summary>
        private decimal m_nCodeTypeInner;

		private decimal m_nCodeID;
		private string m_sCode;
		private string m_sDescription;
		
		#endregion

		public RSuspectOperationRefCodeBase()
		{
		}

		#region Runtime properties

        [RSavedProperty("TYPE")]
        private decimal CodeTypeInner
        {
            get { CheckLoad(); return m_nCodeTypeInner; }
            set { m_nCodeTypeInner = value; }
        }

        /// <summary>
        /// Тип: Подозрительные, Необычные, Банковские критерии
        /// </summary>
        public SuspectOperationCodeType CodeType
        {
            // The explicit int cast truncates toward zero, so a stored 2.0 or 2.7 both become enum
            // value 2.
            get { return (SuspectOperationCodeType)(int)CodeTypeInner; }
            // Subclass constructors use this setter to fix the type of each entry.
            set { CodeTypeInner = (Decimal)(int)value; }
        }

        /// <summary>
		/// ID записи
		/// </summary>
        [RSavedProperty("ID")]
		public decimal CodeID
		{
            get { CheckLoad(); return m_nCodeID; }
            set { m_nCodeID = value; }
		}

        [RSavedProperty("NAME")]
		public string Code
		{
            // A null or missing value reads as an empty string and is stored back into the field.
            // IsChapter on suspicious codes relies on this value.
            get { CheckLoad(); if (m_sCode == null) m_sCode = string.Empty; return m_sCode; }
            set { m_sCode = value; }
		}

        [RSavedProperty("DESCRIPTION")]
		public string Description
		{
            get { CheckLoad(); if (m_sDescription == null) m_sDescription = string.Empty; return m_sDescription; }
            set { m_sDescription = value; }
        }

        /// <summary>
        /// Delegates to OnIsChaper, which returns false in the base class. In this file only
        /// RSuspectOperationRefCode overrides it.
        /// </summary>
        public bool IsChapter
        {
            get { return OnIsChaper(); }
        }

        protected virtual bool OnIsChaper()
        {
            return false;
        }

		#endregion

    }

	/// <summary>
	/// A code from the suspicious-operations list. The constructor fixes its type to SuspectCode.
	/// </summary>
	public class RSuspectOperationRefCode : RSuspectOperationRefCodeBase, ISuspectOperationRefCode
	{
		public RSuspectOperationRefCode()
		{
            this.CodeType = SuspectOperationCodeType.SuspectCode;
		}

        protected override bool OnIsChaper()
        {
            // Compares the characters at zero-based positions 2 and 3: "1200" gives true and
            // "1201" gives false. Code must hold at least four characters, otherwise Substring
            // throws ArgumentOutOfRangeException; a null Code reads as empty and throws as well.
            return Code.Substring(2, 2) == "00";
        }
	}

    /// <summary>
    /// Unusual-code entry. It keeps the base IsChapter, which is false.
    /// </summary>
    public class RUnusualOperationRefCode : RSuspectOperationRefCodeBase, IUnusualOperationRefCode
    {
        public RUnusualOperationRefCode()
		{
            this.CodeType = SuspectOperationCodeType.UnusualCode;
		}
	}

    public class RSuspectOperationRefBankCriteria : RSuspectOperationRefCodeBase, ISuspectOperationRefBankCriteria
    {
        public RSuspectOperationRefBankCriteria()
        {
            this.CodeType = SuspectOperationCodeType.BankCriteria;
        }
    }
	
    /// <summary>
    /// Items are typed as ISuspectOperationRefCode, and this collection sends 0 as p_nCodeType. The
    /// unusual and bank-criteria collections below send 1 and 2 to the same procedure.
    /// </summary>
    [RReadCollection("OES.SuspectOperationCodesRef_Get", AutoAddErrorParam = false, Method = default(RReadMethod))]
    public class RSuspectOperationCodesReference : RBaseObjectCollection<ISuspectOperationRefCode>
    {
        [RServiceProperty("p_nCodeType")]
        private int CodeType
        {
            get { return 0; }
        }

        public RSuspectOperationCodesReference()
        { 
            
        }
    }

    [RReadCollection("OES.SuspectOperationCodesRef_Get", AutoAddErrorParam = false, Method = default(RReadMethod))]
    public class RUnusualOperationCodesReference : RBaseObjectCollection<IUnusualOperationRefCode>
    {
        [RServiceProperty("p_nCodeType")]
        private int CodeType
        {
            get { return 1; }
        }

        public RUnusualOperationCodesReference()
        {

        }
    }

    [RReadCollection("OES.SuspectOperationCodesRef_Get", AutoAddErrorParam = false, Method = default(RReadMethod))]
    public class RSuspectOperationBankCriteriaReference : RBaseObjectCollection<ISuspectOperationRefBankCriteria>
    {
        [RServiceProperty("p_nCodeType")]
        private int CodeType
        {
            get { return 2; }
        }

        public RSuspectOperationBankCriteriaReference()
        {

        }
    }

    /// <summary>
    /// Справочники типов операций
    /// </summary>
    public class SuspectOperationCodesReference
    {
        /// <summary>
        /// Static caches shared by every caller in the process. Each stays null until its property
        /// is first read.
        /// </summary>
        private static IList<ISuspectOperationRefCode> m_SuspectOperationCodes;
        private static IList<IUnusualOperationRefCode> m_UnusualOperationCodes;
        private static IList<ISuspectOperationRefBankCriteria> m_SuspectOperationBankCriterias;

        #region Properties

        /// <summary>
        /// Подозрительные операции
        /// </summary>
        public static IList<ISuspectOperationRefCode> SuspectOperationCodes
        {
            get
            {
                // The first read loads from the database, and later reads return the cached list
                // without reloading. Nothing in this class resets the field, so later database
                // changes are not picked up.
                if (m_SuspectOperationCodes == null)
                {
                    var codes = new RSuspectOperationCodesReference();
                    codes.Load();
                    // Assigned only after Load returns, so an exception during Load leaves the
                    // field null and the next read tries again.
                    m_SuspectOperationCodes = codes;
                }

                return m_SuspectOperationCodes;
            }
        }

        /// <summary>
        /// Необычные операции
        /// </summary>
        public static IList<IUnusualOperationRefCode> UnusualOperationCodes
        {
            get
            {
                if (m_UnusualOperationCodes == null)
                {
                    var codes = new RUnusualOperationCodesReference();
                    codes.Load();
                    m_UnusualOperationCodes = codes;
                }

                return m_UnusualOperationCodes;
            }
        }

        /// <summary>
        /// Банковские критерии
        /// </summary>
        public static IList<ISuspectOperationRefBankCriteria> SuspectOperationBankCriterias
        {
            get
            {
                if (m_SuspectOperationBankCriterias == null)
                {
                    var codes = new RSuspectOperationBankCriteriaReference();
                    codes.Load();
                    m_SuspectOperationBankCriterias = codes;
                }

                return m_SuspectOperationBankCriterias;
            }
        }

        /// <summary>
        /// Scans the cached list on each read and returns the first entry whose CodeID equals 4007,
        /// or null if there is none. The other Code_ properties differ only in the ID they match.
        /// </summary>
        public static ISuspectOperationRefCode Code_4007
        {
            get { return SuspectOperationCodes.Where(code => code.CodeID == 4007).FirstOrDefault(); }
        }

        public static ISuspectOperationRefCode Code_5003
        {
            get { return SuspectOperationCodes.Where(code => code.CodeID == 5003).FirstOrDefault(); }
        }

        public static ISuspectOperationRefCode Code_5007
        {
            get { return SuspectOperationCodes.Where(code => code.CodeID == 5007).FirstOrDefault(); }
        }

        public static ISuspectOperationRefCode Code_6001
        {
            get { return SuspectOperationCodes.Where(code => code.CodeID == 6001).FirstOrDefault(); }
        }

        public static ISuspectOperationRefCode Code_7001
        {
            get { return SuspectOperationCodes.Where(code => code.CodeID == 7001).FirstOrDefault(); }
        }

        public static ISuspectOperationRefCode Code_8001
        {
            get { return SuspectOperationCodes.Where(code => code.CodeID == 8001).FirstOrDefault(); }
        }

        public static ISuspectOperationRefCode Code_9001
        {
            get { return SuspectOperationCodes.Where(code => code.CodeID == 9001).FirstOrDefault(); }
        }

        #endregion
    }

    /// <summary>
    /// Instance wrapper over the static reference. Every instance sees the same cached lists, so
    /// creating several managers does not reload anything.
    /// </summary>
    public class RSuspectOperationCodesManager: ISuspectOperationCodesManager
    {
        #region Constructors

        public RSuspectOperationCodesManager()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Подозрительные операции
        /// </summary>
        public IList<ISuspectOperationRefCode> SuspectOperationCodes
        {
            get { return SuspectOperationCodesReference.SuspectOperationCodes; }
        }

        /// <summary>
        /// Необычные операции
        /// </summary>
        public IList<IUnusualOperationRefCode> UnusualOperationCodes
        {
            get { return SuspectOperationCodesReference.UnusualOperationCodes; }
        }

        /// <summary>
        /// Банковские критерии
        /// </summary>
        public IList<ISuspectOperationRefBankCriteria> SuspectOperationBankCriterias
        {
            get { return SuspectOperationCodesReference.SuspectOperationBankCriterias; }
        }

        public ISuspectOperationRefCode Code_4007
        {
            get { return SuspectOperationCodesReference.Code_4007; }
        }

        public ISuspectOperationRefCode Code_5003
        {
            get { return SuspectOperationCodesReference.Code_5003; }
        }

        public ISuspectOperationRefCode Code_5007
        {
            get { return SuspectOperationCodesReference.Code_5007; }
        }

        public ISuspectOperationRefCode Code_6001
        {
            get { return SuspectOperationCodesReference.Code_6001; }
        }

        public ISuspectOperationRefCode Code_7001
        {
            get { return SuspectOperationCodesReference.Code_7001; }
        }

        public ISuspectOperationRefCode Code_8001
        {
            get { return SuspectOperationCodesReference.Code_8001; }
        }

        public ISuspectOperationRefCode Code_9001
        {
            get { return SuspectOperationCodesReference.Code_9001; }
        }

        #endregion
    }
}
