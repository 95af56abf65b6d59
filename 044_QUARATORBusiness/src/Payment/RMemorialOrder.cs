/*
 * Wraps a memorial order's stored identifiers (user, settlement bank, department, debit and credit
 * accounts, financial document) in business objects that are loaded lazily through
 * RBusinessObjectFactory.Current. Each object getter reads the base class identifier. Each
 * overridden identifier getter is in turn derived from the loaded object, so an assigned object
 * wins over the stored ID. Writing an identifier stores it in the base and clears the cached
 * object, so the next read reloads it. Before saving, orders of two typical types get an extra
 * server-side check whose rows become errors or warnings.
 */
using System;
using System.Data;
using QUARATOR.BusinessFactory;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Accounting;


namespace QUARATOR.Business.Payment
{
    public class RMemorialOrder : RBaseMemorialOrder
    {
        #region Атрибуты

        /// <summary>
        /// Caches for the related objects. Null means not yet loaded or reset by an identifier
        /// setter, and the matching getter then reloads on its next read.
        /// </summary>
        private QUARATOR.Business.Financial.RAccount objDebitAccount;
        private QUARATOR.Business.Financial.RAccount objCreditAccount;
        private IUser objUser;
        private IBank objBank;
        private IDepartment objDepartment;
        private QUARATOR.Business.Accounting.RAccountingTransaction objFinDocument;
        #endregion

        #region Конструкторы

        public RMemorialOrder(Decimal id, Int64 type)
            : base(id, type) { }

        public RMemorialOrder()
            : base() { }

        public RMemorialOrder(Decimal id)
            : base(id) { }

        #endregion

        #region Свойства

        public IUser User
        {
            get
            {
                // Reads base.UserID rather than the overridden UserID, because that override calls
                // this getter and would recurse. A user assigned through the setter is never
                // written back to base.UserID; the UserID getter reports its ID instead.
                if (objUser == null && base.UserID.HasValue)
                    objUser = RBusinessObjectFactory.Current.GetObject(base.UserID, typeof(IUser)) as IUser;

                return objUser;
            }
            set
            {
                objUser = value;
                NotifyPropertyChanged("User");
            }
        }

        /// <summary>
        /// Returns null when no user resolves, including when the factory result is not an IUser
        /// and the as-cast yields null.
        /// </summary>
        protected override Decimal? UserID
        {
            get
            {
                if (User == null)
                    return null;
                else
                    return User.ID;
            }
            set
            {
                // Clearing User after storing the ID makes the next User read fetch the object for
                // the new ID; it also raises a User change notification.
                base.UserID = value;
                User = null;
            }
        }

        public IBank Bank
        {
            get
            {
                // A settlement bank ID of 0 or less counts as none, so no lookup is made and
                // SettlementBankID then reads 0.
                if (objBank == null && base.SettlementBankID > 0)
                    objBank = RBusinessObjectFactory.Current.GetObject(base.SettlementBankID, typeof(IBank)) as IBank;

                return objBank;
            }
            set
            {
                objBank = value;
                NotifyPropertyChanged("Bank");
            }
        }

        protected override Decimal SettlementBankID
        {
            get
            {
                if (Bank == null)
                    return 0;
                else
                    return Bank.ID;
            }
            set
            {
                base.SettlementBankID = value;
                Bank = null;
            }
        }

        public IDepartment Department
        {
            get
            {
                // Same rule as Bank: a department ID of 0 or less means no department, and
                // DepartmentID then reads 0.
                if (objDepartment == null && base.DepartmentID > 0)
                    objDepartment = RBusinessObjectFactory.Current.GetObject(base.DepartmentID, typeof(IDepartment)) as IDepartment;

                return objDepartment;
            }
            set
            {
                objDepartment = value;
                NotifyPropertyChanged("Department");
            }
        }

        protected override Decimal DepartmentID
        {
            get
            {
                if (Department == null)
                    return 0;
                else
                    return Department.ID;
            }
            set
            {
                base.DepartmentID = value;
                Department = null;
            }
        }

        public QUARATOR.Business.Financial.RAccount Debit
        {
            get
            {
                // CheckLoad runs on every read of Debit, before the cached account is consulted.
                CheckLoad();

                if (objDebitAccount == null && base.DebitAccountID.HasValue)
                    objDebitAccount = RBusinessObjectFactory.Current.GetObject(base.DebitAccountID, typeof(QUARATOR.Business.Financial.RAccount)) as QUARATOR.Business.Financial.RAccount;

                return objDebitAccount;
            }
            set
            {
                // Assigning null clears the account but leaves DebitSum.Currency as it was.
                objDebitAccount = value;

                // При при введении номера счета, поле "Сумма в дебет" получает валюту счета по умолчанию.
                if (value != null)
                    DebitSum.Currency = value.Currency;

                NotifyPropertyChanged("Debit");
            }
        }

        protected override string DebitAccountNumber
        {
            get
            {
                // An unresolved debit account reads as an empty string, not null.
                return Debit != null ? Debit.Name : string.Empty;
            }
            set
            {
                // Clearing Debit makes the next read reload it from base.DebitAccountID, and this
                // getter then reports that account's Name.
                base.DebitAccountNumber = value;
                Debit = null;
            }
        }

        protected override Decimal? DebitAccountID
        {
            get
            {
                return Debit != null ? Debit.ID : (Decimal?)null;
            }
            set
            {
                base.DebitAccountID = value;
                Debit = null;
            }
        }

        public QUARATOR.Business.Financial.RAccount Credit
        {
            get
            {
                CheckLoad();

                if (objCreditAccount == null && base.CreditAccountID.HasValue)
                    objCreditAccount = RBusinessObjectFactory.Current.GetObject(base.CreditAccountID, typeof(QUARATOR.Business.Financial.RAccount)) as QUARATOR.Business.Financial.RAccount;

                return objCreditAccount;
            }
            set
            {
                objCreditAccount = value;

                // При при введении номера счета, поле "Сумма в кредит" получает валюту счета по умолчанию.
                if (value != null)
                    CreditSum.Currency = value.Currency;

                NotifyPropertyChanged("Credit");

                //При определении объекта заново, не отдается обновление id.
                NotifyPropertyChanged("CreditAccountNumber");
                NotifyPropertyChanged("CreditAccountID");
                
            }
        }

        protected override string CreditAccountNumber
        {
            get
            {
                return Credit != null ? Credit.Name : string.Empty;
            }
            set
            {
                base.CreditAccountNumber = value;
                Credit = null;
            }
        }

        protected override Decimal? CreditAccountID
        {
            get
            {
                return Credit != null ? Credit.ID : (Decimal?)null;
            }
            set
            {
                base.CreditAccountID = value;
                Credit = null;
            }
        }

        public QUARATOR.Business.Accounting.RAccountingTransaction FinDocument
        {
            get
            {
                // A null or non-positive FinDocID both mean no document. A freshly fetched
                // document has Load called on it at once, so callers receive it filled.
                if (objFinDocument == null && base.FinDocID != null && base.FinDocID > 0)
                {
                    objFinDocument = RBusinessObjectFactory.Current.GetObject(base.FinDocID, typeof(QUARATOR.Business.Accounting.RAccountingTransaction)) as QUARATOR.Business.Accounting.RAccountingTransaction;
                    objFinDocument.Load();
                }
                return objFinDocument;
            }
            set
            {
                objFinDocument = value;
                NotifyPropertyChanged("FinDocument");
            }
        }

        protected override Decimal? FinDocID
        {
            get
            {
                // Unlike the other identifier getters, this one writes the document's ID back into
                // base.FinDocID, so a document assigned through the setter updates the stored ID
                // on the first read. Reading it can trigger the lazy fetch and Load above.
                if (FinDocument != null)
                    base.FinDocID = FinDocument.ID;
                return base.FinDocID;
            }
            set
            {
                base.FinDocID = value;
                FinDocument = null;
            }
        }
        #endregion

        #region Методы

        /// <summary>
        /// Only delegates to the base save.
        /// </summary>
        protected override void VirtSave(QUARATOR.Common.IRSaveProvider pConnection)
        {
            base.VirtSave(pConnection);
        }

        /// <summary>
        /// Starts from the base class errors and, only for typical order types 773 and 793, adds
        /// one entry per row returned by the SUMMARY_ORDER.MemorialOrderValidateErrors query.
        /// </summary>
        protected override IErrorCollection VirtValidateBeforeSaving(QUARATOR.Common.IRSaveProvider provider)
        {
            IErrorCollection objErrorCollection = base.VirtValidateBeforeSaving(provider);

            //Вызываем новый метод валидации ордера на сервере.

            if ((TypicalMemorialOrder.ObjectTypeID == 773 || TypicalMemorialOrder.ObjectTypeID == 793))
            {

                RSavedParamCollection colSavedParams = new RSavedParamCollection();

                // Reading this.FinDocID here can load the financial document as a side effect.
                colSavedParams.Add(new RSavedParam("p_nFDID", this.FinDocID));
                colSavedParams.Add(new RSavedParam("p_nSVID", this.ID));
                colSavedParams.Add(new RSavedParam("p_nSVTP", this.TypicalMemorialOrder.ID));

                DataTable objValidateTable = provider.GetCollection("SUMMARY_ORDER.MemorialOrderValidateErrors", colSavedParams);

                using (DataTableReader objReader = new DataTableReader(objValidateTable))
                {
                    while (objReader.Read())
                    {
                        // Convert.ToString turns a database null in CODE or PARAM into an empty
                        // string.
                        string strCode = Convert.ToString(objReader["CODE"]);
                        string strParam = Convert.ToString(objReader["PARAM"]);

                        // The same row becomes a blocking RError for type 793 and only an RWarning
                        // for type 773.
                        if (TypicalMemorialOrder.ObjectTypeID == 793)
                        {

                            objErrorCollection.Add(new RError(strCode, strParam));
                        }
                        else
                        {
                            objErrorCollection.Add(new RWarning(strCode, strParam));
                        }
                    }
                }
            }

            return objErrorCollection;
        }
        #endregion
    }
}
