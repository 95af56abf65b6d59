/*
 * Holds one account type record that is loaded through AC.SvodAccountType_GetCRS and exposes its
 * stored fields as typed properties. Each getter of a stored field calls CheckLoad before it
 * returns the backing field. Each setter raises change notifications for the public properties
 * that depend on that field. Numeric codes are cast to enums, and Flags holds markers at fixed
 * positions that are read and written through ByteGet and ByteSet. A shared Empty instance,
 * created on first use, serves as the parent type, and GetAccountType fetches instances by ID from
 * the current business object factory.
 */
using System;
using QUARATOR.Common;
using QUARATOR.BusinessFactory;

namespace QUARATOR.Business.Financial
{
    /// <summary>
    /// Условия открытия счета
    /// </summary>
    [RLoadProcedure("AC.SvodAccountType_GetCRS", AutoAddErrorParam = false)]
    [RSavedClassProperty("p_nSANM", "p_nSANM", "ID", LoadOraType = QUARATOR.Common.DbParameterType.Integer, LoadDirection = System.Data.ParameterDirection.Input)]
    [RSavedClassProperty("t53sads", "p_sSADS", "Name")]
    [RBusinessFactoryCacheable]
    public class RConsolidatedAccountType: RObject, IConsolidatedAccountType
    {
        #region Constructors
        /// <summary>
        /// Инициализирует новый экземпляр класса.
        /// </summary>
        public RConsolidatedAccountType()
            : base(false)
        { 
        }

        /// <summary>
        /// Builds an instance with the ID and name already set and stores the given loaded state in
        /// _IsLoad; Empty uses this constructor with true.
        /// </summary>
        public RConsolidatedAccountType(decimal id, string name, bool IsLoaded)
            : base(id, name)
        {
            _IsLoad = IsLoaded;
        }

        /// <summary>
        /// Sets only the loaded state; unlike the parameterless constructor, it calls the base
        /// constructor with no arguments.
        /// </summary>
        public RConsolidatedAccountType(bool IsLoaded)
        {
            _IsLoad = IsLoaded;
        }

        /// <summary>
        /// Sets only the ID and leaves every backing field at its default.
        /// </summary>
        public RConsolidatedAccountType(decimal id)
            : base(id)
        {
        }
        #endregion

        /// <summary>
        /// Тип состояния счета
        /// </summary>
        public ConsolidatedAccountSaldoFlagType AccountSaldoFlag
        {
            // Converts decimal to Int32 to enum: a stored 2 becomes the enum member with value 2.
            // A fractional part is truncated, and a value outside the Int32 range throws
            // OverflowException.
            get { return (ConsolidatedAccountSaldoFlagType)(Int32)ASFL; }
            // Writes through ASFL, so ASFL's setter raises the AccountSaldoFlag notification.
            set { ASFL = (decimal)(Int32)value; }
        }

        private decimal m_nASFL;
        [RSavedProperty("t53asfl", "")]
        private decimal ASFL
        {
            get { CheckLoad(); return m_nASFL; }
            set
            {
                m_nASFL = value;
                NotifyPropertyChanged(() => AccountSaldoFlag);
            }
        }

        /// <summary>
        /// Номер счета определяющий состояние возможность ведения счетов по балансовому плану счетов Банка России
        /// </summary>
        private string m_sGRN2;
        [RSavedProperty("t53grn2", "")]
        public string BalanceAccountNumber
        {
            // A null backing value is replaced by an empty string and kept, so this getter never
            // returns null.
            get { CheckLoad(); if (m_sGRN2 == null) { m_sGRN2 = string.Empty; }; return m_sGRN2; }
            set { m_sGRN2 = value;NotifyPropertyChanged(() => BalanceAccountNumber); }
        }

        /// <summary>
        /// Шаблон номеров счетов
        /// </summary>
        private string m_sAGNP;
        [RSavedProperty("t53agnp", "")]
        public string AccountNumberTemplate
        {
            get { CheckLoad(); if (m_sAGNP == null) { m_sAGNP = string.Empty; }; return m_sAGNP; }
            set 
            {
                m_sAGNP = value; 
                NotifyPropertyChanged(() => AccountNumberTemplate);
                // AccountNumberPattern is an alias over the same field, so both names are
                // notified.
                NotifyPropertyChanged(() => AccountNumberPattern);
            }
        }

        /// <summary>
        /// Second name for AccountNumberTemplate; reads and writes go through that property,
        /// including its CheckLoad call and its notifications.
        /// </summary>
        public string AccountNumberPattern
        {
            get { return AccountNumberTemplate; }
            set { AccountNumberTemplate = value; }
        }

        /// <summary>
        /// Состояние счета(действующий√, закрытый, архивный)
        /// </summary>
        private Decimal? m_nACST;
        [RSavedProperty("t53acst", "")]
        private Decimal? ACST
        {
            get { CheckLoad(); return m_nACST; }
            set { m_nACST = value; NotifyPropertyChanged(() => State); }
        }
        public ConsolidatedAccountState State
        {
            // A null stored state reads as Active. Otherwise the decimal is truncated to Int32 and
            // cast, so 1 maps to the enum member with value 1.
            get { return ACST == null ? ConsolidatedAccountState.Active : (ConsolidatedAccountState)((Int32)ACST.Value); }
            // The enum goes to Int32 and then implicitly to decimal?, so once this setter has run
            // the stored state is no longer null.
            set { ACST = (Int32)value; }
        }
        
        /// <summary>
        /// Флаги счета
        /// </summary>
        private string m_sFLAG;
        [RSavedProperty("t53flag", "")]
        public string Flags
        {
            get { CheckLoad(); if (m_sFLAG == null) { m_sFLAG = string.Empty; }; return m_sFLAG; }
            // Only the IsCashAccount notification is raised here.
            set { m_sFLAG = value; NotifyPropertyChanged(() => IsCashAccount);}
        }
        /// <summary>
        /// Признак счета типа консолидированный счет по признаку остатков "(*, C, N)"
        /// </summary>
        public bool IsCashAccount
        {
            // True only when ByteGet returns exactly "1" at position 1; any other marker,
            // including "0", reads as false.
            get { return (Flags.ByteGet(1) == "1"); }
            // Rewrites position 1 through ByteSet and assigns the whole string back through Flags,
            // so the change passes through the Flags setter.
            set { Flags = Flags.ByteSet(1, value ? "1" : "0"); }
        }
        public bool IsAccountTurnManaged
        {
            get { return (Flags.ByteGet(2) == "1"); }
            // Uses the same scheme as IsCashAccount, at position 2.
            set { if (value) { Flags = Flags.ByteSet(2, "1"); } else { Flags = Flags.ByteSet(2, "0"); } }
        }
        /// <summary>
        /// Код póБанка
        /// </summary>
        private decimal m_nMBST;
        [RSavedProperty("t53mbst", "")]
        public decimal MemberType
        {
            get { CheckLoad(); return m_nMBST; }
            set { m_nMBST = value; NotifyPropertyChanged(() => MemberType); }
        }

        private string _typeDescription;

        public string TypeDescription
        {
            get 
            {
                // Computed once, on first read: MemberType is converted to Int32 and looked up by
                // ID in the RegionalTypes standard collection. The ShortName found is kept in
                // _typeDescription for every later read.
                if (_typeDescription == null)_typeDescription = QUARATOR.Collection.RStandardCollectionPull.GetStandardCollection(QUARATOR.Collection.RStandardCollectionTypes.RegionalTypes).FindByID(Convert.ToInt32(this.MemberType)).ShortName;
                return _typeDescription;
            }
            
        }
        

        public override string ToString()
        {
            // For example, Name "A", BalanceAccountNumber "123" and TypeDescription "B" give
            // "A-(123),B". Reading TypeDescription here triggers its lookup if it has not run yet.
            return String.Format("{0}-({1}),{2}", this.Name, this.BalanceAccountNumber, this.TypeDescription);
        }

        static IConsolidatedAccountType m_Empty = null;

        /// <summary>
        /// Тип состояния счета - Пустой
        /// </summary>
        public static IConsolidatedAccountType Empty
        {
            // Created on first access with ID 0, name "<Нет>" and loaded state true, then reused
            // by every later call.
            get { if (m_Empty == null) { m_Empty = new RConsolidatedAccountType(0, "<Нет>", true); } return m_Empty; }
        }

        /// <summary>
        /// Тип состояния счета верхнего уровня
        /// </summary>
        public IBaseAccountType ParentAccountType
        {
            // Always returns the shared Empty instance, whatever this object holds.
            get{return RConsolidatedAccountType.Empty;}
        }

        public string Comment
        {
            // The comment is not stored: reads always give an empty string and writes are
            // discarded.
            get { return String.Empty; }
            set {  }
        }

        /// <summary>
        /// Возвращает тип счета по идентификатору из фабрики
        /// </summary>
        /// <param name="nACGN">ID типа счета</param>
        /// <returns></returns>
        public static IConsolidatedAccountType GetAccountType(decimal nACGN)
        {
            // The as cast yields null when the factory returns an object that does not implement
            // IConsolidatedAccountType.
            return RBusinessObjectFactory.Current.GetObject(nACGN, typeof(IConsolidatedAccountType)) as IConsolidatedAccountType;
        }

    }
}
