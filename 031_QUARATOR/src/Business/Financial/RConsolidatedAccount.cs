/*
 * An account variant whose type is a consolidated account type and whose owner is a department.
 * The type is held as the ACGN number. Its setter looks up the old and new
 * RConsolidatedAccountType and moves the balance account number along with the type, and
 * AccountType is a view computed from ACGN. Owner maps onto OwnerDepartment, and OwnerId and
 * OwnerTypeID read and write through that owner. Initialize sets the object type to
 * ConsolidatedAccount, and Empty is a shared instance built on first use.
 */
using System;
using QUARATOR.Business.Core;
using QUARATOR.Business.BankTopology;
using QUARATOR.Core;

namespace QUARATOR.Business.Financial {
    public partial class RConsolidatedAccount : RAccount, IConsolidatedAccount {
        #region Конструкторы
        public RConsolidatedAccount() : base() { }

        public RConsolidatedAccount(decimal id) : base(id) { }

        internal RConsolidatedAccount(decimal id, string name, bool loaded) : base(id, name, loaded) {
            this.New = loaded;
        }
        #endregion
        private static RConsolidatedAccount m_Empty = null;
        /// <summary>
        /// Hides the inherited Empty with its own instance. It is built on the first read, marked
        /// as not new and already loaded, given ID 0 and a fixed name, and then shared by every
        /// caller.
        /// </summary>
        public new static IConsolidatedAccount Empty
        {
            get
            {
                if (m_Empty == null)
                {
                    m_Empty = new RConsolidatedAccount();
                    m_Empty.New = false;
                    m_Empty._IsLoad = true;
                    m_Empty.ID = 0.0m;
                    m_Empty.Name = "<Нет>";
                }
                return m_Empty;
            }
        }
        #region Конструкторы
        protected override void Initialize() {
            base.Initialize();

            // Runs after the base initialization, so this type ID is applied last.
            this.SetTypeID(RObjectStandardTypes.ConsolidatedAccount);
        }
        #endregion

        #region Свойства IConsolidatedAccount
        /// <summary>Идентификатор (ГН) типа счета</summary>
        public override decimal ACGN
        {
            get{
                return base.ACGN;
            }
            set
            {
                // Runs only on an actual change, in a fixed order: resolve both types, update
                // _ACGN, adjust the balance number, then notify for ACGN and for AccountType,
                // since the type is derived from ACGN.
                if (_ACGN != value)
                {
                    // для определения действия с V_BALANCE_ACCOUNT_NUMBER необходимо понять новый тип или удалили его
                    // если был тип
                    IConsolidatedAccountType oldConsType = (_ACGN > 0.0m) ? RConsolidatedAccountType.GetAccountType(_ACGN) : null;
                    // An ACGN of 0 or less means no type, which gives null here.
                    IConsolidatedAccountType newConsType = (value > 0.0m) ? RConsolidatedAccountType.GetAccountType(value) : null;
                    // проверяем был ли у счета балансовый счет по умолчанию (то есть проинициализирован из типа)
                    _ACGN = value;
                    // Worked case: the account holds balance number B1, copied from old type T1,
                    // whose default is B1. Switching to T2 with default B2 replaces it with B2,
                    // and switching to 0 clears it. A number that differs from T1's default, such
                    // as B9, is kept. An empty number takes the new type's default when there is
                    // one.
                    if (String.IsNullOrEmpty(this.BalanceAccountNumber))
                    {
                        if (newConsType != null) { this.BalanceAccountNumber = newConsType.BalanceAccountNumber; }
                    }
                    else if (oldConsType != null && this.BalanceAccountNumber == oldConsType.BalanceAccountNumber)
                    {
                        if (newConsType != null) { this.BalanceAccountNumber = newConsType.BalanceAccountNumber; }
                        else { this.BalanceAccountNumber = String.Empty; }
                    }
                    this.NotifyPropertyChanged(() => this.ACGN);
                    // т.к. изменился ACGN то поменялся тип счета и будет новый тип
                    this.NotifyPropertyChanged(() => this.AccountType);
                }
            }
        }

        /// <summary>Тип счета</summary>
        public override IBaseAccountType AccountType
        {
            get
            {
                // Computed from ACGN on every read; 0 gives RConsolidatedAccountType.Empty, and
                // any other value is looked up by that ID.
                return this.ACGN == 0.0m ? RConsolidatedAccountType.Empty : RConsolidatedAccountType.GetAccountType(this.ACGN);
            }
            // value must not be null, since its ID is read first. All the ACGN setter's rules
            // apply, including the balance number carry-over.
            set
            {
                // проверка на кошерность не нужна, т.к. обращение к свойста ACGN само все проверит.
                this.ACGN = value.ID;
                this.NotifyPropertyChanged(() => this.AccountType);
            }
        }

        /// <summary>Идентификатор владельца</summary>
        public decimal? OwnerId
        {
          // Null when there is no owner department, otherwise that department's ID.
          get { return this.Owner != null ? (decimal?) this.Owner.ID: null; }
          set
          {
            // With no owner, the value is dropped but both notifications still fire. With an
            // owner, the value is written onto the owner object itself, with null written as 0, so
            // the linked department's own ID changes rather than which department is linked.
            if (this.Owner != null)
            {
              this.Owner.ID = value != null ? value.Value : 0;
            }
            this.NotifyPropertyChanged(() => this.OwnerId);
            this.NotifyPropertyChanged(() => this.Owner);
          }
        }
        /// <summary>Идентификатор типа владельца</summary>
        public long? OwnerTypeID
        {
          get { return this.Owner != null ? (long?)this.Owner.TypeID : null; }
          set
          {
            // Same pattern as OwnerId: without an owner the value is dropped, and with one its
            // TypeID is overwritten, null becoming 0.
            if (this.Owner != null)
            {
              this.Owner.TypeID = value != null ? value.Value : 0;
            }
            this.NotifyPropertyChanged(() => this.OwnerTypeID);
            this.NotifyPropertyChanged(() => this.Owner);
          }
        }
        /// <summary> Владелец счета</summary>
        public IObject Owner
        {
          get { return  this.OwnerDepartment; }
          set
          {
            // The cast admits only an IDepartment or null; any other IObject throws
            // InvalidCastException.
            this.OwnerDepartment = (IDepartment)value;
            this.NotifyPropertyChanged(() => this.Owner);
          }
        }
        #endregion
    }

    #region RConsolidatedAccount : IBaseAccount
    public partial class RConsolidatedAccount : IBaseAccount {
        #region IName Members:
        /// <summary>
        /// Explicit implementation that forwards to the class's own Name, so both views read and
        /// write the same value.
        /// </summary>
        string IBaseAccount.Name { get { return this.Name; } set { this.Name = value; } }

        #endregion
    }
    #endregion
}
