/*
 * Builds and maintains the accounts of one agreement. Load starts with one new RAgreeAccount for
 * each product account, overlays the rows from AGREEND.GetAccountsAgree_CRS that match by account
 * type and currency, and appends an extra account for each repeated match. New accounts then get
 * temporary negative IDs and interest schema settings. Save writes the qualifying accounts after
 * resetting negative IDs to 0. ReformAccountsNumber renumbers the accounts and gathers all its
 * warnings and errors into one exception. Every method works through the shared _agree.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using QUARATOR.Agree.Services;
using QUARATOR.BankProduct.Product;
using QUARATOR.BankTopology;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.Agree
{
    /// <summary>
    /// Коллекция счетов договора
    /// </summary>
    [RReadCollection("Dummy")]
    public class RAgreeAccountCollection : RBaseObjectCollection<RAgreeAccount>
    {
        #region Поля и свойства

        /// <summary>
        /// _agree supplies the product accounts, ID, state, dates and limit ID that Load, Save and
        /// ReformAccountsNumber read.
        /// </summary>
        private RBaseAgree _agree;
        private decimal _operationID;

        #endregion

        #region Конструкторы

        /// <summary>
        /// Инициализация нового экземпляра класса
        /// </summary>
        public RAgreeAccountCollection(RBaseAgree agree)
        {
            // A new agreement starts with an empty collection; Load runs only for agreements that
            // already exist.
            _agree = agree;
            if (!agree.New)
            {
                Load();
            }
        }

        /// <summary>
        /// Инициализация нового экземпляра класса
        /// </summary>
        public RAgreeAccountCollection(RBaseAgree agree, decimal operationID)
        {
            _agree = agree;
            _operationID = operationID;
            if (!agree.New)
            {
                Load();
            }
        }

        #endregion

        /// <summary>
        /// Загрузка значений.
        /// </summary>
        internal void Load()
        {
            // очищаем коллекцию
            Clear();

            // добавляем стандартный набор счетов из продукта
            foreach (RProductAccount pa in _agree.BankProduct.AccountCollection.OrderBy(p => p.ReferenceAccountTypeID))
            {
                // Placeholders are ordered by ReferenceAccountTypeID, so FindByAcgn returns the
                // earliest of them in that order when several match.
                Add(new RAgreeAccount(_agree, pa) { New = true });
            }

            // ищем счета по договоренности 
            RAgreeAccountService ser = new RAgreeAccountService(_agree.ID);
            // The provider and the reader are both disposed when reading ends.
            using (IRSaveProvider con = REnvironment.Current.SaveProviderPool.GetProvider())
            using (IRDataReader reader = ser.GetDataReader(con))
            {
                // Each row is matched to a placeholder, and rows that match no product account are
                // ignored.
                while (reader.Read())
                {
                    //Загружаем только незакрытые счета
                    object accountstate = reader["N67ACST"];
                    // A row is kept if the agreement's StateID is 3, if N67ACST is null, or if
                    // N67ACST is not 3. For example, an agreement in state 2 skips a row with
                    // state 3, while an agreement in state 3 loads every row.
                    if (_agree.StateID == 3 || accountstate == DBNull.Value || Convert.ToDecimal(accountstate) != 3m)
                    {
                        object temp = reader["N32ACGN"];
                        // N32ACGN and N32ACRC are converted without null checks, so a DBNull value
                        // in either throws InvalidCastException.
                        decimal acgn = Convert.ToDecimal(temp);
                        temp = reader["N32ACRC"];
                        decimal curCode = Convert.ToDecimal(temp);
                        RAgreeAccount ra = FindByAcgn(acgn, curCode);
                        if (ra != null)
                        {
                            // The first row for a placeholder fills it in place. New is cleared
                            // only when the row gives a positive account number.
                            if (!ra._loaded)
                            {
                                ra.Load(reader);
                                if(ra.AccountNumberCode > 0)
                                {
                                    ra.New = false;
                                }
                            }
                            else //если уже загружен - множественное открытие - 6%, проценты, кроме того при чтении в счёт не попадают открыток больше 1го раза
                            {
                                // Because FindByAcgn always returns the first, already loaded
                                // match, every further row of the same type and currency becomes
                                // its own appended account built from the same product account.
                                ra = new RAgreeAccount(_agree, ra.ProductAccount) { New = true };
                                ra.Load(reader);
                                if (ra.AccountNumberCode > 0)
                                {
                                    ra.New = false;
                                }
                                Add(ra);
                            }
                        }
                    }
                }
            }
            //расчётные счета паралельных договоров заводятся в отрицательном диапазоне
            decimal nid = -Convert.ToDecimal(((RObjectReference)_agree).ID.ToString() + "81000");
            //расчётные счета новые
            foreach (RAgreeAccount i in this.Where(i => i.ID == 0))
            {
                // NOID должен быть уникальным, поэтому делаем декремент
                // чтобы избежать дубликатов
                i.ID = nid--;
                // № 23: для новых счетов отдельно определяем признаки установки графика
                // равно как и для графика %%
                RProductAccount pa = _agree.BankProduct.AccountCollection.FirstOrDefault(p => p.ID == i.ProductAccount.ID);
                // Since the first test requires a value, the whole condition holds only for a
                // present, non-zero schema ID. A null or 0 leaves InterestShemaId unchanged.
                if (pa.AccountInterestSchemaID.HasValue && (pa.AccountInterestSchemaID != 0 || !pa.AccountInterestSchemaID.HasValue))
                    i.InterestShemaId = pa.AccountInterestSchemaID.HasValue ? pa.AccountInterestSchemaID.Value : 0;
                // A reduced schema is set only when the product account has one, and that schema's
                // ID is passed.
                if (pa.ReducedAccountInterestSchema != null)
                    i.setReducedInterestShema(pa.ReducedAccountInterestSchema != null ? pa.ReducedAccountInterestSchema.ID : 0);
            }
        }

        /// <summary>
        /// Сохранение коллекции счетов
        /// </summary>
        public override void Save(IRSaveProvider pConnection)
        {
            // The loop covers placeholders as well as loaded accounts, so the filters below decide
            // which are written.
            foreach (RAgreeAccount ra in this)
            {
                    // An account is written if it has a bank account, or if its product account
                    // allows schema linking and it has a non-zero interest schema.
                    if (ra.Account != null || (!ra.ProductAccount.IsDisableLinkSchemaOnOpeningContract && ra.InterestShemaId != 0))//Информация по схемам сохраняется только на новых расчётных счетах в других случаях они не изменяются 
                    {
                        // Closed accounts are skipped.
                        if (!ra.IsClosedAccount)// не сохраняем закрытые счета 
                        {
                            // Из-за того что NOID имеет отрицательные значения для счетов
                            // идущих по схеме параллельных договоров убираем перед сохранением
                            if(ra.ID < 0)
                                ra.ID = 0;

                            // The ID reset to 0 is kept in memory, so after Save the temporary
                            // negative IDs are gone.
                            ra.Save(pConnection);
                        }
                    }
            }
        }

        /// <summary>
        /// Reads the agreement's account rows, sending the agreement ID as p_nAGID. Load uses it
        /// through GetDataReader.
        /// </summary>
        [RReadCollection("AGREEND.GetAccountsAgree_CRS", Method = RReadMethod.Immediate)]
        private class RAgreeAccountService : RCollectionServiceAdapter
        {
            private decimal p_nAGID;

            public RAgreeAccountService(decimal agid)
            {
                p_nAGID = agid;
            }

            [RServiceProperty("p_nAGID")]
            public decimal AGID
            {
                get
                {
                    return p_nAGID;
                }
            }
        }

        [RReadCollection("AGREEND.GeClosetAccountsAgree_CRS", Method = RReadMethod.Immediate, AutoAddErrorParam = false, ColID = "N67ACNC")]
        private class RAgreeCloseAccountService : RObjectCollection<IAccount>
        {
            [RServiceProperty("p_nAGID")]
            public decimal AGID { get; set; }

            public RAgreeCloseAccountService(decimal agid)
            {
                AGID = agid;
            }
        }

        /// <summary>
        /// Переформирует номер счетов с учетом клиента, филиала, валюты
        /// </summary>
        public void ReformAccountsNumber(decimal AgreeId_MainLink, bool cancelRefAccounts, bool refreshByDate = false)
        {
            // Problems from all accounts are collected here instead of stopping at the first one,
            // and they are thrown together at the end.
            IErrorCollection err = new RErrorCollection();
            // One provider serves every Delete and ReformAccountNumber call in the loop.
            using (var con = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                foreach (RAgreeAccount account in this)
                {
                    //Формирование номера лицевого счета
                    if ((account.Account != null) && (!String.IsNullOrEmpty(account.Account.Name)))
                    {
                        // An account with turnovers is left untouched and reported with warning
                        // L1228.
                        if (account.IsHasTurnover)
                        {
                            err.Add(new RWarning("L1228", account.AccountName + " По счёту зафиксированы обороты"));
                            continue;
                        }
                        //refresh  Банковский счёт был сформирован как кореспондентский, закрыть его и сформировать корректный банковский счёт #124454
                        if (account.IsRefferenceAccount)
                        {
                            // With cancelRefAccounts set, the account is deleted and then
                            // renumbered below. Otherwise it is skipped without any message.
                            if (cancelRefAccounts)// или удалить
                                account.Delete(con);
                            else
                                continue;
                        }
                        // Renumbering needs a number template on either the account type or the
                        // product account. When only the product account has one, it is written
                        // onto the account type first.
                        if (!String.IsNullOrEmpty(account.Account.AccountType.AccountNumberTemplate) || !String.IsNullOrEmpty(account.ProductAccount.AccountNumTemplate))
                        {
                            if (String.IsNullOrEmpty(account.Account.AccountType.AccountNumberTemplate))
                                account.Account.AccountType.AccountNumberTemplate = account.ProductAccount.AccountNumTemplate;
                            // Without a balance account number on the product account, nothing
                            // further happens for this account.
                            string BalanceAccountNumber = account.ProductAccount.BalanceAccountNumber;
                            if (!String.IsNullOrEmpty(BalanceAccountNumber))
                            {
                                string currAccNumber = string.Empty;
                                //refresh  - если изменились реквизиты счета 91210, Номер счета перестал соответствовать шаблону # 166305
                                if (refreshByDate && !account.Account.New && !account.ProductAccount.IsReferenceToAnotherContractAccount && BalanceAccountNumber.Contains('#'))
                                {
                                    // The balance account number is checked against the
                                    // agreement's activation and deactivation dates. If the result
                                    // differs from the account's current balance number, the old
                                    // account name is remembered for the warning below.
                                    FindBaccPeriod checkBaccPeriod = new FindBaccPeriod(account.ProductAccount.BalanceAccountNumber, _agree.AgreeActivateDate, _agree.AgreeDeActivateDate);
                                    checkBaccPeriod.Execute();                                
                                    if (checkBaccPeriod.Result != account.Account.BalanceAccountNumber)
                                    {
                                        //warning
                                        currAccNumber = account.Account.Name;
                                    }
                                }
                                // A failure on one account becomes an RError, and the loop moves
                                // on to the next account.
                                try 
                                {
                                    account.ReformAccountNumber(con, _agree.IDLimit, AgreeId_MainLink);
                                }
                                catch (Exception e)
                                {
                                    err.Add(new RError("L1228", account.AccountName + " " + e));
                                }
                                // Fires only when an old number was remembered and it differs
                                // from the new one.
                                if (refreshByDate && !String.IsNullOrEmpty(currAccNumber) && currAccNumber != account.Account.Name)
                                {
                                    // The warning names both the old and the new account number.
                                    err.Add(new RWarning("MM999", "В связи c изменением срока договора номер счёта " + currAccNumber + " изменился на " + account.Account.Name));
                                }
                            }
                        }
                     }
                }
                // Warnings alone are enough to make this throw, so a run that only reports
                // turnovers still ends in RGeneralException.
                if(err.Count>0) throw new RGeneralException(err);
            }
        }

        /// <summary>
        /// Поиск в коллекции по коду счета
        /// </summary>
        public List<RAgreeAccount> FindByAcgn(decimal acgn)
        {
            // Returns every match in collection order, or an empty list when none match.
            List<RAgreeAccount> l = new List<RAgreeAccount>();
            foreach(RAgreeAccount ra in this)
            {
                if (ra.Acgn == acgn)
                    l.Add(ra);
            }
            return l;
        }

        /// <summary>
        /// Поиск в коллекции по коду счета
        /// </summary>
        public RAgreeAccount FindByAcgn(decimal acgn, decimal curCode)
        {
            foreach (RAgreeAccount ra in this)
            {
                // A product account whose currency is 0 matches any curCode. For example, a
                // currency of 0 with curCode 5 matches, while a currency of 7 needs curCode 7. A
                // null currency never matches.
                if (ra.Acgn == acgn && (ra.ProductAccount.CurrencyID == 0 || curCode == ra.ProductAccount.CurrencyID))
                {
                    return ra;
                }
            }
            return null;
        }
    }
}
