/*
 * Extends the base schema-to-account binding with currency, account group, account number and
 * analytic hash code, and reads lists of such bindings. ExtBindSchemaToAccount keeps each extra
 * value in a field. The persisted ones carry RSavedProperty column names, and their getters call
 * CheckLoad before returning, while Currency is resolved lazily from the saved CurrencyId.
 * ListBindsSchemaToAccount reads the bindings of one agreement on one date through
 * INTEREST.GET_N38_BY_AGID, passing AgreementId as AGID and Date as OPDT.
 */
using System;
using QUARATOR.Agree.Agree;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Money;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;

namespace QUARATOR.Agree.DALDAVEL.ViewModels
{
    internal class ExtBindSchemaToAccount : RBaseBindSchemaToAccount
    {
        /// <summary>
        /// The Currency getter ignores values of 0 or less.
        /// </summary>
        private int _currencyId;

        private ICurrency _currency;

        private string _groupNameAccount;

        private decimal _accountGroupName;

        private string _typeTariffs;

        private string _accountNumber;
        private string _acaliticHashCode;

        public ExtBindSchemaToAccount()
        {
        }

        public ExtBindSchemaToAccount(ICurrency curr) : this()
        {
            Currency = curr;
        }

        /// <summary>
        /// Copies only the base-class fields listed here; Currency, CurrencyId, the account fields
        /// and TypeTariffs start empty.
        /// </summary>
        public ExtBindSchemaToAccount(RBaseBindSchemaToAccount bind) : this()
        {
            AgreementId = bind.AgreementId;
            AccountNumberCode = bind.AccountNumberCode;
            TarifSchemaCode = bind.TarifSchemaCode;
            SchemaCode = bind.SchemaCode;
            StartDateSchema = bind.StartDateSchema;
            EndDateSchema = bind.EndDateSchema;
            EmployerId = bind.EmployerId;
            AlterationDate = bind.AlterationDate;
            Comment = bind.Comment;
            Flag = bind.Flag;
            AccountPointer = bind.AccountPointer;
            SheduleSchema = bind.SheduleSchema;
        }

        public ExtBindSchemaToAccount(RBaseBindSchemaToAccount bind, ICurrency curr) : this(bind)
        {
            Currency = curr;
        }

        /// <summary>
        /// Private, so it is filled only through the CURRENCY saved column; assigning Currency does
        /// not write it back.
        /// </summary>
        [RSavedProperty("CURRENCY")]
        private int CurrencyId
        {
            get
            {
                CheckLoad();
                return _currencyId;
            }
            set
            {
                _currencyId = value;
                NotifyPropertyChanged(() => CurrencyId);
            }
        }

        public ICurrency Currency
        {
            get
            {
                // Looked up once: with CurrencyId 840 and nothing cached,
                // RCurrency.GetCurrency(840) is stored and returned on later reads. With
                // CurrencyId 0 the getter returns whatever was assigned, which may be null.
                if (CurrencyId > 0 && _currency == null)
                    _currency = RCurrency.GetCurrency(CurrencyId);
                return _currency;
            }
            set
            {
                _currency = value;
                NotifyPropertyChanged(() => Currency);
            }
        }

        [RSavedProperty("ACNM")]
        public string GroupNameAccount
        {
            get
            {
                 CheckLoad();
                 return _groupNameAccount;
            }
            set
            {
                _groupNameAccount = value;
                NotifyPropertyChanged(() => GroupNameAccount);
            }
        }

        [RSavedProperty("ACGN")]
        public decimal AccountGroupName
        {
            get
            {
                CheckLoad();
                return _accountGroupName;
            }
            set
            {
                _accountGroupName = value;
                NotifyPropertyChanged(() => AccountGroupName);
            }
        }

        /// <summary>
        /// Neither saved nor loaded, since it has no column attribute and no CheckLoad call.
        /// </summary>
        public string TypeTariffs
        {
            get
            {
                return _typeTariffs;
            }
            set
            {
                _typeTariffs = value;
                NotifyPropertyChanged(() => TypeTariffs);
            }
        }

        public string StartDateString
        {
            get 
            {
                // The date format follows the current thread culture.
                return StartDateSchema.ToShortDateString(); 
            }
        }

        [RSavedProperty("ACCN")]
        public string AccountNumber
        {
            get
            {
                CheckLoad();
                return _accountNumber;
            }
            set
            {
                _accountNumber = value;
                NotifyPropertyChanged(() => AccountNumber);
            }
        }

        [RSavedProperty("AHCD")]
        public string AnaliticHashCode
        {
            get
            {
                CheckLoad();
                return _acaliticHashCode;
            }
            set
            {
                _acaliticHashCode = value;
                NotifyPropertyChanged(() => AnaliticHashCode);
            }
        }

        public string SchemaCodeString
        {
            get 
            {
                // Zero or negative codes show a placeholder text meaning the schema is not set;
                // SchemaCode 15 shows "15".
                if (SchemaCode <= 0)
                    return "<не задана>";
                else
                    return SchemaCode.ToString();
            }
        }
    }

    /// <summary>
    /// Each read returns the bindings for the agreement id and date set by the constructor.
    /// </summary>
    [RReadCollection("INTEREST.GET_N38_BY_AGID", ThisOnly = true)]
    internal class ListBindsSchemaToAccount : RBaseObjectCollection<ExtBindSchemaToAccount>
    {
        public ListBindsSchemaToAccount(decimal agid, DateTime date)
        {
            AgreementId = agid;
            Date = date;
        }

        [RServiceProperty("AGID")]
        public decimal AgreementId { get; set; }

        [RServiceProperty("OPDT")]
        public DateTime Date { get; set; }
    }
}
