/*
 * Drives an edit form that registers a pair of bank orders: a write-off order whose payer is the
 * debit account, and a crediting order whose recipient is the credit account. The two are joined
 * by a middle account, which is the first order's recipient and the second order's payer. The
 * constructor either builds two blank orders or loads the ones the activity names. Property
 * setters then keep the debit, middle and credit amounts and their national equivalents
 * consistent, validating each field as it changes. saveForm numbers and saves both orders in one
 * provider transaction, links them through an operation document when the script has none, and
 * builds two accounting documents from the flag strings before committing and closing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.BankOperation;
using QUARATOR.Business.Core;
using QUARATOR.Business.Payment;
using QUARATOR.Business.Money;
using QUARATOR.Business.Financial;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Accounting;
using QUARATOR.Business.BankOperation;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// ViewModel документов - простых бухгалтерских проводок.
    /// Регистрирует два документа, а также проводки.
    /// </summary>
    class DoubleSimpleDocumentViewModel : QUARATOR.ViewModel.Core.RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Ссылка на операцию
        /// </summary>
        Applications.Activities.DoubleSimpleDocumentActivity objActivity;

        /// <summary>
        /// Ссылка на провайдер
        /// </summary>
        QUARATOR.Common.IRSaveProvider m_provider;

        /// <summary>
        /// Ссылка на документ на списание 
        /// </summary>
        RBankOrder objFirstDoc;

        /// <summary>
        /// Ссылка на документ на зачисление
        /// </summary>
        RBankOrder objSecondDoc;

        /// <summary>
        /// Ссылка на адаптер для получения нац. суммы для документа на списание
        /// </summary>
        RGetNationalAmountAdapter getFirstCourseAdapter = null;

        /// <summary>
        /// Ссылка на адаптер для получения нац. суммы для документа на зачисление
        /// </summary>
        RGetNationalAmountAdapter getSecondCourseAdapter = null;

        /// <summary>
        /// Признак, разрешено ли редактировать признаки документов на форме
        /// </summary>
        bool m_bIsFlagsEditable;

        /// <summary>
        /// Backing fields for the four FF parts of each order. They are read only in saveForm,
        /// which joins them with '|' into the order's AdditionalInfo.
        /// </summary>
        string m_FirstFF1;
        /// <summary>
        /// Today - Если дата не текущая, в проводку записывается код 2, остальное  1
        /// </summary>
        public string FirstFF1
        {
            get
            {
                return m_FirstFF1;
            }
            set
            {
                m_FirstFF1 = value;
                RaisePropertyChanged(() => FirstFF1);
            }
        }

        string m_FirstFF2;
        /// <summary>
        /// TrTp - код из параметров операции
        /// </summary>
        public string FirstFF2
        {
            get
            {
                return m_FirstFF2;
            }
            set
            {
                m_FirstFF2 = value;
                RaisePropertyChanged(() => FirstFF2);
            }
        }

        string m_FirstFF3;
        /// <summary>
        /// OthType - Если первый документ на списание – значение параметра операции, если на зачисление – пусто
        /// 
        /// Если первый в операции документ забуферизованный - в поле записывается значение параметра операции ОшибкаОбработки и текст сообщения.  
        /// Если было указано 2, подставляется Операция завершена
        /// </summary>
        public string FirstFF3
        {
            get
            {
                return m_FirstFF3;
            }
            set
            {
                m_FirstFF3 = value;
                RaisePropertyChanged(() => FirstFF3);
            }
        }

        string m_FirstFF4;
        /// <summary>
        /// KND_FL - вневедомственное цифровое направление из реестра, его описание в поле KND_FL2
        /// </summary>
        public string FirstFF4
        {
            get
            {
                return m_FirstFF4;
            }
            set
            {
                m_FirstFF4 = value;
                RaisePropertyChanged(() => FirstFF4);
            }
        }

        string m_SecondFF1;
        /// <summary>
        /// Today - Если дата не текущая, в проводку записывается код 2, остальное  1
        /// </summary>
        public string SecondFF1
        {
            get
            {
                return m_SecondFF1;
            }
            set
            {
                m_SecondFF1 = value;
                RaisePropertyChanged(() => SecondFF1);
            }
        }

        string m_SecondFF2;
        /// <summary>
        /// TrTp - код из параметров операции
        /// </summary>
        public string SecondFF2
        {
            get
            {
                return m_SecondFF2;
            }
            set
            {
                m_SecondFF2 = value;
                RaisePropertyChanged(() => SecondFF2);
            }
        }

        string m_SecondFF3;
        /// <summary>
        /// OthType - Если первый документ на списание – значение параметра операции, если на зачисление – пусто
        /// 
        /// Если первый в операции документ забуферизованный - в поле записывается значение параметра операции ОшибкаОбработки и текст сообщения.  
        /// Если было указано 2, подставляется Операция завершена
        /// </summary>
        public string SecondFF3
        {
            get
            {
                return m_SecondFF3;
            }
            set
            {
                m_SecondFF3 = value;
                RaisePropertyChanged(() => SecondFF3);
            }
        }

        string m_SecondFF4;
        /// <summary>
        /// KND_FL - вневедомственное цифровое направление из реестра, его описание в поле KND_FL2
        /// </summary>
        public string SecondFF4
        {
            get
            {
                return m_SecondFF4;
            }
            set
            {
                m_SecondFF4 = value;
                RaisePropertyChanged(() => SecondFF4);
            }
        }

        /// <summary>
        /// Set by the account-number setters when the looked-up account exists and its loaded state
        /// is the one required. The matching check method turns a false value into a form error.
        /// </summary>
        bool m_bIsCorrectDebit;
        bool m_bIsCorrectCredit;
        bool m_bIsCorrectMiddle;

        /// <summary>
        /// Builds the accounting documents in saveForm. The same instance serves both calls, so
        /// anything set for the first call stays set for the second unless it is overwritten.
        /// </summary>
        MakeUchDocForSimpleDocument makeUchDocAdapter;

        /// <summary>
        /// Признаки документов на учетные документы. Бурфер.
        /// </summary>
        string m_FirstFlags = "00000", m_SecondFlags = "00000";
        /// <summary>
        /// IDs of existing accounting transactions, read in the constructor. They stay zero when
        /// none were found, and saveForm passes them as FDID.
        /// </summary>
        decimal m_FirstUchDocID, m_SecondUchDocID;
        /// <summary>
        /// Verify flag value has to not be modified manually on the edit form or not.
        /// </summary>
        public bool IsFlagsEditable { get { return m_bIsFlagsEditable; } }

        /// <summary>
        /// Verify flag value has to be handle at bank system or not.
        /// </summary>
        public bool IsUploadBS { get { return m_FirstFlags.Substring(0,1) == "1"; } set {
            // The flag strings have five characters. Character 0 (this property) and character 2
            // (IsPrint) are written to both strings; character 1 is per order; characters 3 and 4
            // are carried over unchanged. Setting true turns "00000" into "10000" in both strings,
            // while the getter reads only the first string.
            m_FirstFlags = (value ? "1" : "0") + m_FirstFlags.Substring(1);
            m_SecondFlags = (value ? "1" : "0") + m_SecondFlags.Substring(1);
            RaisePropertyChanged(() => IsUploadBS);
        } }

        /// <summary>
        /// Character 1 is per order: this property reads and writes only the first order's flags.
        /// For example, "10000" becomes "11000" when set to true, and the second order's flags are
        /// untouched.
        /// </summary>
        public bool IsFirstConsolidated { get { return m_FirstFlags.Substring(1, 1) == "1"; } set {
            m_FirstFlags = m_FirstFlags.Substring(0, 1) + (value ? "1" : "0") + m_FirstFlags.Substring(2);
            RaisePropertyChanged(() => IsFirstConsolidated);
        } }

        /// <summary>
        /// The same as IsFirstConsolidated, but it touches only character 1 of the second order's
        /// flag string.
        /// </summary>
        public bool IsSecondConsolidated { get { return m_SecondFlags.Substring(1, 1) == "1"; } set {
            m_SecondFlags = m_SecondFlags.Substring(0, 1) + (value ? "1" : "0") + m_SecondFlags.Substring(2);
            RaisePropertyChanged(() => IsSecondConsolidated);
        } }

        public bool IsPrint { get { return m_FirstFlags.Substring(2, 1) == "1"; } set {
            // Character 2 is written into both strings, e.g. "11000" becomes "11100". saveForm
            // reads this flag to decide whether to pass the type's print report name to the
            // accounting document.
            m_FirstFlags = m_FirstFlags.Substring(0, 2) + (value ? "1" : "0") + m_FirstFlags.Substring(3);
            m_SecondFlags = m_SecondFlags.Substring(0, 2) + (value ? "1" : "0") + m_SecondFlags.Substring(3);
            RaisePropertyChanged(() => IsPrint);
        } }

        /// <summary>
        /// Признак подтверждения формы
        /// </summary>
        bool m_bOkPressed;

        /// <summary>
        /// Конструктор для создания ViewModel
        /// </summary>
        /// <param name="activity">Операция</param>
        public DoubleSimpleDocumentViewModel(QUARATOR.Activity.Core.IActivity activity) : base(activity) 
        {
            // The cast expects the activity to be a DoubleSimpleDocumentActivity. FormAccepted
            // starts at 0 and is raised to 1 only at the end of a successful save.
            objActivity = (Applications.Activities.DoubleSimpleDocumentActivity)Activity;
            objActivity.FormAccepted.Value = 0M;
            // One save provider is taken for the life of the form and reused for every transaction
            // saveForm opens.
            m_provider = REnvironment.Current.SaveProviderPool.GetProvider();

            //Если документы не созданы - создаем новые
            if (objActivity.FirstDocumentID == null || objActivity.SecondDocumentID == null)
            {
                //Создаем пустые документы
                objFirstDoc = RBusinessObjectFactory.Current.CreateObject((RObjectStandardTypes)772L) as RBankOrder;
                // Both orders are flagged as new objects and stay unsaved until saveForm runs.
                objFirstDoc.New = true;
                objSecondDoc = RBusinessObjectFactory.Current.CreateObject((RObjectStandardTypes)772L) as RBankOrder;
                objSecondDoc.New = true;

                //Ставим календарный банк, т.к. он всегда есть...
                //Ставить собственный банк нельзя - может быть не только один, подходящих параметров нет, а перебирать все подряд нельзя
                RBank bankSettl = RBusinessObjectFactory.Current.GetObject(REnvironment.Current.SettlementBank.ID, typeof(RBank)) as RBank;
                // Each order is created in the script's bank operation, department and user
                // context. The settlement bank is passed as both bank arguments.
                objFirstDoc.Create(objActivity.ScriptState.BankOperation,
                    bankSettl, bankSettl, 
                    objActivity.ScriptState.Department, objActivity.ScriptState.User);
                objSecondDoc.Create(objActivity.ScriptState.BankOperation,
                    bankSettl, bankSettl, 
                    objActivity.ScriptState.Department, objActivity.ScriptState.User);

                //Ставим вид документа
                if (objActivity.FHTPValue != null)
                {
                    // Both orders get the same typical operation document type, loaded from
                    // FHTPValue. saveForm later reads its NumberTemplate and, when printing, its
                    // PrintReportName. Without FHTPValue no Type is assigned here.
                    ITypicalOperationDocument objOper = (RBusinessObjectFactory.Current.GetObject(((decimal)(objActivity.FHTPValue)), typeof(RTypicalOperationDocument))) as RTypicalOperationDocument;
                    objOper.Load();
                    objFirstDoc.Type = objOper;
                    objSecondDoc.Type = objOper;
                }
                // Rate adapters for new orders start at the operational date. Loaded orders use
                // each order's own date instead. FirstDate and SecondDate move the adapter dates
                // whenever a date is set.
                getFirstCourseAdapter = new RGetNationalAmountAdapter(REnvironment.Current.OperDate);
                getSecondCourseAdapter = new RGetNationalAmountAdapter(REnvironment.Current.OperDate);

                //Для новых документов начальной валютой сумм сбора ставим национальную валюту
                objFirstDoc.PayerFeeSum = new RSum(RCurrency.ResidentCurrency, 0);
                // All four sums start at zero in the resident currency. Until an account setter
                // assigns a foreign currency, the national-amount methods take their pass-through
                // branch and never call the adapters.
                objFirstDoc.RecipientFeeSum = new RSum(RCurrency.ResidentCurrency, 0);
                objSecondDoc.PayerFeeSum = new RSum(RCurrency.ResidentCurrency, 0);
                objSecondDoc.RecipientFeeSum = new RSum(RCurrency.ResidentCurrency, 0);

                // Assigning each property to itself runs its setter on the blank orders. This
                // trims names and descriptions, recomputes amounts and national sums, and runs
                // every field check, so empty names, descriptions, zero amounts and missing
                // accounts are flagged as soon as the form opens.
                DebitName = DebitName;
                MiddleName = MiddleName;
                CreditName = CreditName;
                FirstDate = FirstDate;
                SecondDate = SecondDate;
                FirstDescription = FirstDescription;
                SecondDescription = SecondDescription;
                DebitAmount = DebitAmount;
                MiddleAmount = MiddleAmount;
                CreditAmount = CreditAmount;
                DebitAccountNumber = DebitAccountNumber;
                MiddleAccountNumber = MiddleAccountNumber;
                CreditAccountNumber = CreditAccountNumber;

                //Начальные значения признаков
                m_FirstFlags = "00000"; m_SecondFlags = "00000";
            }
            else
            {
                // An existing pair is loaded by the IDs the activity holds, and its sums keep
                // their stored amounts.
                objFirstDoc = RBusinessObjectFactory.Current.GetObject(objActivity.FirstDocumentID, typeof(RBankOrder)) as RBankOrder;
                objFirstDoc.Load();
                objSecondDoc = RBusinessObjectFactory.Current.GetObject(objActivity.SecondDocumentID, typeof(RBankOrder)) as RBankOrder;
                objSecondDoc.Load();
                // For loaded orders, each adapter is dated by its own order, so reopened documents
                // are recalculated at their original dates.
                getFirstCourseAdapter = new RGetNationalAmountAdapter(objFirstDoc.Date);
                getSecondCourseAdapter = new RGetNationalAmountAdapter(objSecondDoc.Date);

                //Проставляем валютам сумм значения по кодам валют из номеров счетов
                objFirstDoc.PayerFeeSum.Currency = RCurrencyCollection.CurrencyCollection.FirstOrDefault(p => p.ID.ToString().PadLeft(3, '0') == ((RBaseRemittanceContractor)objFirstDoc.Payer).Acc.Substring(5, 3));
                // A loaded order's sums take their currency from characters 5 to 7 of the matching
                // account number. These are compared with each currency ID padded to three digits,
                // e.g. ID 36 is compared as "036". FirstOrDefault yields null when nothing
                // matches.
                objFirstDoc.RecipientFeeSum.Currency = RCurrencyCollection.CurrencyCollection.FirstOrDefault(p => p.ID.ToString().PadLeft(3, '0') == ((RBaseRemittanceContractor)objFirstDoc.Recipient).Acc.Substring(5, 3));
                objSecondDoc.PayerFeeSum.Currency = RCurrencyCollection.CurrencyCollection.FirstOrDefault(p => p.ID.ToString().PadLeft(3, '0') == ((RBaseRemittanceContractor)objSecondDoc.Payer).Acc.Substring(5, 3));
                objSecondDoc.RecipientFeeSum.Currency = RCurrencyCollection.CurrencyCollection.FirstOrDefault(p => p.ID.ToString().PadLeft(3, '0') == ((RBaseRemittanceContractor)objSecondDoc.Recipient).Acc.Substring(5, 3));
            }

            // When the activity already has an operation document, its accounting transactions
            // override the default flags. They also supply the IDs that saveForm sends as FDID.
            // With no transactions, the flags stay "00000" and the IDs stay zero.
            if (objActivity.SEID > 0M && objActivity.SEID != null)
                {
                    //Если проводки не найдены - остаются признаки по умолчанию
                    RAccountingTransactionCollection transacColl = new RAccountingTransactionCollection();
                    transacColl.OperationDocumentID = (decimal)objActivity.SEID;
                    transacColl.Load();
                    if (transacColl.Count > 0)
                    {
                        // Only the first two transactions are read, in collection order. Index 0
                        // feeds the first order's flags and ID; index 1, if present, feeds the
                        // second order's.
                        m_FirstFlags = transacColl[0].Flags;
                        m_FirstUchDocID = transacColl[0].ID;
                        // Есть второй учетный документ - выберем данные из него
                        // Второго может не быть - тогда не будем выбирать
                        if (transacColl.Count > 1) 
                        {
                            m_SecondFlags = transacColl[1].Flags;
                            m_SecondUchDocID = transacColl[1].ID;
                        }
                    }               
                }

            //Список доступных признаков
            m_bIsFlagsEditable = true;

            
            // Starting false means that closing the form by any route other than a successful save
            // records USER_CANCEL in OnCloseCommand.
            m_bOkPressed = false;

            // One adapter instance is created here and reused for both accounting documents in
            // saveForm.
            makeUchDocAdapter = new MakeUchDocForSimpleDocument();

            // The activity's error collection starts empty. OnCloseCommand later adds USER_CANCEL
            // to it when the form is closed without saving.
            ErrorCollection.Clear();
        }

        /// <summary>
        /// Свойство для получения документа на списание
        /// </summary>
        public RBankOrder FirstDocument
        {
            get { return objFirstDoc; }
        }

        /// <summary>
        /// Свойство для получения документа на зачисление
        /// </summary>
        public RBankOrder SecondDocument
        {
            get { return objSecondDoc; }
        }

        #region Свойства для работы с документом на списание

        /// <summary>
        /// Изменение даты документа на списание
        /// </summary>
        public DateTime? FirstDate
        {
            get { return FirstDocument.Date; }
            set
            {
                // A null date is stored in Date as DateTime's default value, while
                // AccountingTransactionDate keeps the null. saveForm casts
                // AccountingTransactionDate to DateTime when it numbers the order.
                FirstDocument.Date = value.GetValueOrDefault();
                FirstDocument.AccountingTransactionDate = value;

                checkFirstDate();

                if (value != null)
                {
                    // The adapter follows the new date. The first national amount is then
                    // recomputed from the middle sum, and the debit sum is derived back from it.
                    // The middle amount therefore stays fixed while the debit amount moves with
                    // the new date's rate.
                    getFirstCourseAdapter.Date = (DateTime)value;
                    calcFirstNationalAmount(objFirstDoc.RecipientFeeSum);
                    calcSecondSum(objFirstDoc.RecipientFeeSum, objFirstDoc.PayerFeeSum, getFirstCourseAdapter, FirstNationalAmount);
                }
                RaisePropertyChanged(() => FirstDate);
                RaisePropertyChanged(() => FirstNationalAmount);
                RaisePropertyChanged(() => DebitAmount);
            }
        }

        /// <summary>
        /// Изменение даты документа на зачисление
        /// </summary>
        public DateTime? SecondDate
        {
            get { return SecondDocument.Date; }
            set
            {
                SecondDocument.Date = value.GetValueOrDefault();
                SecondDocument.AccountingTransactionDate = value;

                checkSecondDate();

                if (value != null)
                {
                    // The second order works the same way at its own date: the middle amount in
                    // its payer sum stays fixed, and the credit amount is re-derived from the new
                    // second national amount.
                    getSecondCourseAdapter.Date = (DateTime)value;
                    calcSecondNationalAmount(objSecondDoc.PayerFeeSum);
                    calcSecondSum(objSecondDoc.PayerFeeSum, objSecondDoc.RecipientFeeSum, getSecondCourseAdapter, SecondNationalAmount);
                }
                RaisePropertyChanged(() => SecondDate);
                RaisePropertyChanged(() => SecondNationalAmount);
                RaisePropertyChanged(() => CreditAmount);
            }
        }

        /// <summary>
        /// Нац.сумма по документу на списание
        /// </summary>
        public decimal? FirstNationalAmount
        {
            // Stored as the amount of the order's Sum. The calc methods write it, and
            // calcSecondSum uses it as the bridge between two currencies.
            get { return objFirstDoc.Sum.Amount; }
            set {
                objFirstDoc.Sum.Amount = value;
                RaisePropertyChanged(() => FirstNationalAmount);
            }
        }

        /// <summary>
        /// Нац.сумма по документу на зачисление
        /// </summary>
        public decimal? SecondNationalAmount
        {
            get { return objSecondDoc.Sum.Amount; }
            set
            {
                objSecondDoc.Sum.Amount = value;
                RaisePropertyChanged(() => SecondNationalAmount);
            }
        }

        /// <summary>
        /// Дебетовая сумма документа на списание
        /// </summary>
        public decimal? DebitAmount
        {
            get { return objFirstDoc.PayerFeeSum.Amount; } 
            set
            {
                //Сначала меняем дебетовую сумму в первом документе
                objFirstDoc.PayerFeeSum.Amount = value;

                //Пересчитываем нац. суммы первого и второго документов
                calcFirstNationalAmount(objFirstDoc.PayerFeeSum);
                // Worked example: a debit of 100 in a foreign currency with Course 90 gives a
                // FirstNationalAmount of 100 × 90 = 9000. If the middle account is in the resident
                // currency, calcSecondSum then sets the middle amount to 9000.
                calcSecondSum(objFirstDoc.PayerFeeSum, objFirstDoc.RecipientFeeSum, getFirstCourseAdapter, FirstNationalAmount);

                //Выставляем суммы
                objSecondDoc.PayerFeeSum = objFirstDoc.RecipientFeeSum;
                // The second order's payer sum has just been replaced by the first order's
                // recipient sum, so the middle amount flows into the second order. Continuing the
                // example, a credit account in another currency with Course 100 receives 9000 /
                // 100 = 90.
                calcSecondNationalAmount(objSecondDoc.PayerFeeSum);
                calcSecondSum(objSecondDoc.PayerFeeSum, objSecondDoc.RecipientFeeSum, getSecondCourseAdapter, SecondNationalAmount);

                //Проверяем суммы на корректность
                checkDebitSumma();
                // All three amounts are rechecked because one change can move all of them, so
                // stale errors are cleared and new ones recorded.
                checkCreditSumma();
                checkMiddleSumma();

                // Every amount and both national sums are announced, since any of them may have
                // changed.
                RaisePropertyChanged(() => DebitAmount);
                RaisePropertyChanged(() => MiddleAmount);
                RaisePropertyChanged(() => CreditAmount);
                RaisePropertyChanged(() => FirstNationalAmount);
                RaisePropertyChanged(() => SecondNationalAmount);
            }
        }

        /// <summary>
        /// Сумма сбора по документу на списание
        /// </summary>
        public decimal? MiddleAmount
        {
            get { return objFirstDoc.RecipientFeeSum.Amount; }
            set
            {
                // The middle amount is written into both orders: the first order's recipient sum
                // and the second order's payer sum.
                objFirstDoc.RecipientFeeSum.Amount = value;
                objSecondDoc.PayerFeeSum.Amount = value;

                calcFirstNationalAmount(objFirstDoc.RecipientFeeSum);
                // Both national amounts are computed from the first order's recipient sum, which
                // holds the same amount just written to the second order's payer sum.
                calcSecondNationalAmount(objFirstDoc.RecipientFeeSum);

                //Пересчитываем сумму в документе на списание
                calcSecondSum(objFirstDoc.RecipientFeeSum, objFirstDoc.PayerFeeSum, getFirstCourseAdapter, FirstNationalAmount);
                //Суммы по кредиту документа на зачисление и дебиту документа на списание - разные объекты, ссылающиеся на одни суммы
                calcSecondSum(objSecondDoc.PayerFeeSum, objSecondDoc.RecipientFeeSum, getSecondCourseAdapter, SecondNationalAmount);

                // The debit and credit sums were re-derived above, so all three amounts are
                // checked again.
                checkMiddleSumma();
                checkDebitSumma();
                checkCreditSumma();

                RaisePropertyChanged(() => DebitAmount);
                RaisePropertyChanged(() => MiddleAmount);
                RaisePropertyChanged(() => CreditAmount);
                RaisePropertyChanged(() => FirstNationalAmount);
                RaisePropertyChanged(() => SecondNationalAmount);
            }
        }

        /// <summary>
        /// Кредитная сумма документа на списание
        /// </summary>
        public decimal? CreditAmount
        {
            get { return objSecondDoc.RecipientFeeSum.Amount; }
            set
            {
                //Меняем значение в документе на зачисление
                objSecondDoc.RecipientFeeSum.Amount = value;

                //Пересчитываем сумму в документе на зачисление
                calcSecondNationalAmount(objSecondDoc.RecipientFeeSum);
                // Works in the opposite direction to DebitAmount. The credit sum fixes the second
                // national amount, and the second order's payer sum, the middle amount, is derived
                // from it.
                calcSecondSum(objSecondDoc.RecipientFeeSum, objSecondDoc.PayerFeeSum, getSecondCourseAdapter, SecondNationalAmount);

                //Дебетовая сумма второго документа равна объекту суммы по кредиту первого документа
                objFirstDoc.RecipientFeeSum = objSecondDoc.PayerFeeSum;
                // The derived middle sum is copied into the first order's recipient sum. The first
                // national amount and the debit sum then follow, so the change reaches all three
                // amounts.
                calcFirstNationalAmount(objFirstDoc.RecipientFeeSum);
                calcSecondSum(objFirstDoc.RecipientFeeSum, objFirstDoc.PayerFeeSum, getFirstCourseAdapter, FirstNationalAmount);

                checkCreditSumma();
                checkMiddleSumma();
                checkDebitSumma();

                RaisePropertyChanged(() => DebitAmount);
                RaisePropertyChanged(() => MiddleAmount);
                RaisePropertyChanged(() => CreditAmount);
                RaisePropertyChanged(() => FirstNationalAmount);
                RaisePropertyChanged(() => SecondNationalAmount);
            }
        }

        /// <summary>
        /// Изменение расчетного счета плательщика, по которому будет производится дебетовая проводка документа на списание
        /// </summary>
        public string DebitAccountNumber
        {
            get {
                return ((RBaseRemittanceContractor)FirstDocument.Payer).Acc;
            }
            set
            {
                // A null or empty number only marks the debit account as invalid. The name,
                // currency and amounts keep their previous values.
                if (value != null && value.Length > 0)
                {
                    // The lookup asks for an open account, and the flag requires the loaded state
                    // to be Open. An empty value clears the flag.
                    RAccount account = GetAccountByNumber(value, AccountState.Opened);
                    if (account != null)
                    {
                        m_bIsCorrectDebit = ((RBusinessObject<AccountState>)account).ApplicationState == AccountState.Opened;
                        // Assigning through DebitName trims and validates the account's Comment.
                        // The account's currency then replaces the debit sum's currency, and
                        // reassigning DebitAmount recomputes the national, middle and credit
                        // amounts in that currency.
                        DebitName = account.Comment;
                        FirstDocument.PayerFeeSum.Currency = account.Currency;
                        DebitAmount = DebitAmount;

                        // When the owner's type ID is 109 or 101, the owner's ID is stored as the
                        // payer's AgreeID. Any other owner leaves AgreeID as it was.
                        if (account.Owner != null &&
                                ((decimal)((IBDObjectReference)account.Owner).TypeID == 109M ||
                                    (decimal)((IBDObjectReference)account.Owner).TypeID == 101M))
                        {
                            ((RBaseRemittanceContractor)FirstDocument.Payer).AgreeID = ((IBDObjectReference)account.Owner).ID;
                        }
                    }
                    else
                    {
                        m_bIsCorrectDebit = false;
                    }
                }
                else
                {
                    m_bIsCorrectDebit = false;
                }

                // The check uses only the flag set above. The number is stored afterwards whether
                // valid or not, so the form keeps what was entered.
                checkDebitAccountNumber();

                ((RBaseRemittanceContractor)FirstDocument.Payer).Acc = value;
                RaisePropertyChanged(() => DebitAccountNumber);
                RaisePropertyChanged(() => DebitName);
            } 
        }

        /// <summary>
        /// Изменение наименования плательщика документа на списание
        /// </summary>
        public string DebitName
        {
            get { return ((RBaseRemittanceContractor)FirstDocument.Payer).Denomination; }
            set
            {
                ((RBaseRemittanceContractor)FirstDocument.Payer).Denomination = value.Trim();

                checkDebitName();
                RaisePropertyChanged(() => DebitName);
            } 
        }

        /// <summary>
        /// Изменение расчетного счета, по которому будет производится кредитовая проводка документа на списание
        /// </summary>
        public string MiddleAccountNumber
        {
            get {
                return ((RBaseRemittanceContractor)FirstDocument.Recipient).Acc;
            }
            set
            {
                if (value != null && value.Length > 0)
                {
                    // The middle account is looked up as Closed and accepted only if its loaded
                    // state is Closed. The debit and credit accounts must be Opened instead.
                    RAccount account = GetAccountByNumber(value, AccountState.Closed);
                    if (account != null)
                    {
                        m_bIsCorrectMiddle = ((RBusinessObject<AccountState>)account).ApplicationState == AccountState.Closed;
                        MiddleName = account.Comment;
                        // The account's currency becomes the currency of both middle sums.
                        // MiddleAmount is then reassigned, which re-derives the debit and credit
                        // amounts and both national sums.
                        FirstDocument.RecipientFeeSum.Currency = account.Currency;
                        SecondDocument.PayerFeeSum.Currency = account.Currency;
                        MiddleAmount = MiddleAmount;

                        // The owner's ID is stored as AgreeID on both sides of the middle account:
                        // the first order's recipient and the second order's payer.
                        if (account.Owner != null &&
                                ((decimal)((IBDObjectReference)account.Owner).TypeID == 109M ||
                                    (decimal)((IBDObjectReference)account.Owner).TypeID == 101M))
                        {
                            ((RBaseRemittanceContractor)FirstDocument.Recipient).AgreeID = ((IBDObjectReference)account.Owner).ID;
                            ((RBaseRemittanceContractor)SecondDocument.Payer).AgreeID = ((IBDObjectReference)account.Owner).ID;
                        }
                    }
                    else
                    {
                        m_bIsCorrectMiddle = false;
                    }
                }
                else
                {
                    m_bIsCorrectMiddle = false;
                }
                // Validity comes from m_bIsCorrectMiddle. The number is then written to both
                // orders even when invalid.
                checkMiddleAccountNumber();

                //Изменение кредитного счета первого документа изменяет дебетовый счет второго документа
                ((RBaseRemittanceContractor)FirstDocument.Recipient).Acc = value;
                ((RBaseRemittanceContractor)SecondDocument.Payer).Acc = value;
                RaisePropertyChanged(() => MiddleAccountNumber);
                RaisePropertyChanged(() => MiddleName);
            } 
        }

        /// <summary>
        /// Изменение наименования получателя (кредитовое проведение) для первого документа
        /// также влияет на наименование плательщика (дебетового проведение) для второго документа
        /// </summary>
        public string MiddleName
        {
            get { return ((RBaseRemittanceContractor)FirstDocument.Recipient).Denomination; }
            set
            {
                ((RBaseRemittanceContractor)FirstDocument.Recipient).Denomination = value.Trim();
                ((RBaseRemittanceContractor)SecondDocument.Payer).Denomination = value.Trim();

                // A single name field covers both orders, so one check is enough.
                checkMiddleName();
                RaisePropertyChanged(() => MiddleName);
            } 
        }

        #endregion

        #region Свойства для работы с документом на зачисление

        /// <summary>
        /// Изменение расчетного счета получателя, по которому будет производится кредитовая проводка документа на зачисление
        /// </summary>
        public string CreditAccountNumber
        {
            get {
                return ((RBaseRemittanceContractor)SecondDocument.Recipient).Acc;
            }
            set
            {
                if (value != null && value.Length > 0)
                {
                    // The credit account, like the debit account, must be found in the Opened
                    // state.
                    RAccount account = GetAccountByNumber(value, AccountState.Opened);
                    if (account != null)
                    {
                        m_bIsCorrectCredit = ((RBusinessObject<AccountState>)account).ApplicationState == AccountState.Opened;
                        CreditName = account.Comment;
                        SecondDocument.RecipientFeeSum.Currency = account.Currency;
                        // Reassigning CreditAmount re-derives the middle and debit amounts in the
                        // new currency, in the direction CreditAmount's setter uses.
                        CreditAmount = CreditAmount;

                        if (account.Owner != null &&
                                ((decimal)((IBDObjectReference)account.Owner).TypeID == 109M ||
                                    (decimal)((IBDObjectReference)account.Owner).TypeID == 101M))
                        {
                            ((RBaseRemittanceContractor)SecondDocument.Recipient).AgreeID = ((IBDObjectReference)account.Owner).ID;
                        }
                    }
                    else
                    {
                        m_bIsCorrectCredit = false;
                    }
                }
                else
                {
                    m_bIsCorrectCredit = false;
                }

                // The check runs before the number is stored. It uses only the flag set above, so
                // an unknown or wrongly stated number is still kept in the order.
                checkCreditAccountNumber();

                ((RBaseRemittanceContractor)SecondDocument.Recipient).Acc = value;
                RaisePropertyChanged(() => CreditAccountNumber);
                RaisePropertyChanged(() => CreditName);
            } 
        }

        /// <summary>
        /// Изменение наименования получателя документа на зачисление
        /// </summary>
        public string CreditName
        {
            get { return ((RBaseRemittanceContractor)SecondDocument.Recipient).Denomination; }
            set
            {
                ((RBaseRemittanceContractor)SecondDocument.Recipient).Denomination = value.Trim();

                checkCreditName();
                RaisePropertyChanged(() => CreditName);
            } 
        }
        #endregion

        #region Назначения платежей

        /// <summary>
        /// Изменение назначения платежа на списание
        /// </summary>
        public string FirstDescription
        {
            get { return FirstDocument.Description; }
            set
            {
                // The text is stored trimmed, so a description of spaces only counts as empty in
                // checkFirstDescription.
                FirstDocument.Description = value.Trim();

                checkFirstDescription();
                RaisePropertyChanged(() => FirstDescription);
            }
        }

        /// <summary>
        /// Изменение назначения платежа на зачисление
        /// </summary>
        public string SecondDescription
        {
            get { return SecondDocument.Description; }
            set
            {
                SecondDocument.Description = value.Trim();

                checkSecondDescription();
                RaisePropertyChanged(() => SecondDescription);
            }
        }

        #endregion

        /// <summary>
        /// Команда для выбора счета по дебету документа списания
        /// </summary>
        public System.Windows.Input.ICommand SelectDebitCommand
        {
            get
            {
                // Each read of this property creates a new command object. Running it only calls
                // selectDebit.
                return new QUARATOR.Core.RDelegateCommand(
                    () =>
                    {
                        selectDebit();
                    }
                 );
            }
        }

        /// <summary>
        /// Команда для выбора счета по кредиту документа списания 
        /// </summary>
        public System.Windows.Input.ICommand SelectMiddleCommand
        {
            get
            {
                return new QUARATOR.Core.RDelegateCommand(
                    () =>
                    {
                        selectMiddle();
                    }
                 );
            }
        }

        /// <summary>
        /// Команда для выбора счета по кредиту документа зачисления
        /// </summary>
        public System.Windows.Input.ICommand SelectCreditCommand
        {
            get
            {
                return new QUARATOR.Core.RDelegateCommand(
                    () =>
                    {
                        selectCredit();
                    }
                 );
            }
        }

        /// <summary>
        /// Команда закрытия формы
        /// </summary>
        public System.Windows.Input.ICommand СloseFormCommand
        {
            get
            {
                // Closing through this command goes through OnCloseCommand, so USER_CANCEL is
                // recorded unless a save succeeded.
                return new QUARATOR.Core.RDelegateCommand(
                    () =>
                    {
                        closeForm();
                    }
                 );
            }
        }

        /// <summary>
        /// Команда сохранения формы
        /// </summary>
        public System.Windows.Input.ICommand SaveFormCommand
        {
            get
            {
                // Each read creates a new command that runs saveForm.
                return new QUARATOR.Core.RDelegateCommand(
                    () =>
                    {
                        saveForm();
                    }
                 );
            }
        }

        /// <summary>
        /// Закрытие формы
        /// </summary>
        void closeForm()
        {
            OnCloseCommand();
        }

        /// <summary>
        /// Обработка команды "Close"
        /// Если форма закрывается не по кнопке ОК - ставим признак отмены операции пользователем
        /// </summary>
        protected override void OnCloseCommand()
        {
            // The base close runs first. USER_CANCEL is added only when m_bOkPressed is false;
            // saveForm sets it to true before it executes CloseCommand.
            base.OnCloseCommand();
            if (!m_bOkPressed)
            {
                ErrorCollection.Add(new RError("USER_CANCEL"));
            }
        }

        /// <summary>
        /// Сохранение формы
        /// </summary>
        void saveForm()
        {
            // Any temporary validation error blocks the save completely: nothing is written, the
            // errors are shown, and the form stays open.
            OnValidate();
            var erCol = GetTemporaryErrors;
            if (erCol.Count > 0)
            {
                //если есть ошибки - форму сохранять ненадо - их просто отобразим
                ShowErrors(GetTemporaryErrors);
            }
            else
            {
                // Joins the four FF values with '|', and null parts become empty. For example,
                // "2", "05", null and null give "2|05||". Anything beyond 200 characters is cut
                // off.
                FirstDocument.AdditionalInfo = FirstFF1 + "|" + FirstFF2 + "|" + FirstFF3 + "|" + FirstFF4;
                //Дополнительная информация - обрезаем до 200 символов
                if (FirstDocument.AdditionalInfo.Length > 200)
                {
                    FirstDocument.AdditionalInfo = FirstDocument.AdditionalInfo.Substring(0, 200);
                }
                SecondDocument.AdditionalInfo = SecondFF1 + "|" + SecondFF2 + "|" + SecondFF3 + "|" + SecondFF4;
                if (SecondDocument.AdditionalInfo.Length > 200)
                {
                    SecondDocument.AdditionalInfo = SecondDocument.AdditionalInfo.Substring(0, 200);
                }
                // seid starts as the activity's SEID. It is replaced by the new operation
                // document's ID when one is created below.
                decimal? seid = objActivity.SEID;
                try
                {
                    // Everything from numbering to the second accounting document runs in one
                    // provider transaction. Any exception rolls it back in the catch blocks below.
                    m_provider.BeginTransaction(ScriptState);
                    //Также сохраняем сами объекты платежей
                    //Перед этим сохранением нужно установить правильный номер для документов от его шаблона
                    FirstDocument.Number = FirstDocument.Type.NumberTemplate.Interpret((DateTime)(FirstDocument.AccountingTransactionDate), new Dictionary<string, string>()).Value;
                    // The casts need both AccountingTransactionDate values to be set. Each
                    // template is interpreted at its order's date with an empty variable
                    // dictionary.
                    SecondDocument.Number = SecondDocument.Type.NumberTemplate.Interpret((DateTime)(SecondDocument.AccountingTransactionDate), new Dictionary<string, string>()).Value;
                    // Both orders are saved before the linking operation document reads their IDs
                    // and departments.
                    FirstDocument.Save(m_provider);
                    SecondDocument.Save(m_provider);
                    // A linking operation document is created only when the script state has no
                    // operation documents yet. Otherwise the SEID taken from the activity is used.
                    if (objActivity.ScriptState.OperDocCount == 0)
                    {
                        //Создаем документ операции, связывающий оба документа
                        IBankOperation subsys = ScriptState.BankOperation;
                        ROperationDocument objResOperDoc = new ROperationDocument(subsys);
                        objResOperDoc.New = true;
                        // The first order becomes the primary object and the second the secondary,
                        // each recorded with its base type, ID and department ID.
                        objResOperDoc.PrimaryObjectBaseTypeID = FirstDocument.TypeID;
                        objResOperDoc.PrimaryObjectID = FirstDocument.ID;
                        objResOperDoc.PrimaryObjectDivisionID = ((IBDObjectReference)FirstDocument.Department).ID;
                        objResOperDoc.SecondaryObjectBaseTypeID = SecondDocument.TypeID;
                        objResOperDoc.SecondaryObjectID = SecondDocument.ID;
                        objResOperDoc.SecondaryObjectDivisionID = ((IBDObjectReference)SecondDocument.Department).ID;
                        objResOperDoc.Save(m_provider);
                        seid = objResOperDoc.ID;
                    }

                    // Сформируем учетные документы
                    makeUchDocAdapter.SEID = (decimal)seid;
                    // The first accounting document uses the first order's flags and ID,
                    // CreditState 3 and FDID from m_FirstUchDocID (zero when no transaction was
                    // found). It gets the type's print report name only when the print flag is
                    // set.
                    makeUchDocAdapter.DFLG = m_FirstFlags;
                    makeUchDocAdapter.DCID = FirstDocument.ID;
                    makeUchDocAdapter.CreditState = 3;
                    if (IsPrint) 
                    {
                        makeUchDocAdapter.DCFC = ((RTypicalOperationDocument)FirstDocument.Type).PrintReportName;
                    }
                    makeUchDocAdapter.FDID = m_FirstUchDocID;
                    makeUchDocAdapter.Execute(m_provider);
                    // The second call reuses the adapter with the second order's flags, ID and
                    // FDID, and sets DebitState 3, CreditState 1 and DNUM 2. SEID, and DCFC if the
                    // first call set it, carry over unchanged.
                    makeUchDocAdapter.DFLG = m_SecondFlags;
                    makeUchDocAdapter.DCID = SecondDocument.ID;
                    makeUchDocAdapter.DebitState = 3;
                    makeUchDocAdapter.CreditState = 1;
                    makeUchDocAdapter.DNUM = 2;
                    makeUchDocAdapter.FDID = m_SecondUchDocID;
                    makeUchDocAdapter.Execute(m_provider);

                    // Nothing is committed unless both orders, the operation document and both
                    // accounting documents were built without an exception.
                    m_provider.Commit();

                    //Закрытие формы надо ставить тут, т.к. если потом будут вызываться диалоги, то возникают ошибки
                    m_bOkPressed = true;
                    // m_bOkPressed is set before closing so OnCloseCommand does not add
                    // USER_CANCEL. FormAccepted becomes 1 only after the commit and close have
                    // both run.
                    CloseCommand.Execute(null);
                    (Activity as QUARATOR.Payment.DALDAVEL.Applications.Activities.DoubleSimpleDocumentActivity).FormAccepted.Value = 1M;
                }
                catch (RGeneralException ex)
                {
                    // A business-layer exception is shown with its own error collection after
                    // rollback, and the form stays open for correction.
                    m_provider.Rollback();
                    ShowErrors(ex.ErrorCollection);
                }
                catch (Exception ex)
                {
                    m_provider.Rollback();
                    // Any other exception is wrapped in an RGeneralException with an empty
                    // message, so its errors can be shown the same way after rollback.
                    RGeneralException exGen = new RGeneralException(string.Empty, ex);
                    ShowErrors(exGen.ErrorCollection);
                }
            }
        }

        /// <summary>
        /// Служебный метод для запуска операции
        /// </summary>
        /// <param name="operationCode">Код операции</param>
        /// <param name="operationParameters">Параметры операции</param>
        /// <param name="handlerTerminate">Метод обработки окончания операции</param>
        void ExecuteTypicalOperation(QUARATOR.Business.TypeManager.TypicalOperationSystemName operationCode, QUARATOR.Core.RNamedNullableValueListBase operationParameters, Action<QUARATOR.Activity.Core.IActivity> handlerTerminate)
        {
            QUARATOR.Core.RNamedNullableValueListBase opParams;
            // If no operation is registered under the code, nothing starts and the termination
            // handler is never called.
            QUARATOR.Business.TypeManager.ITypicalOperation opInfo = QUARATOR.Business.TypeManager.RTypicalOperation.GetOperation(operationCode);
            if (opInfo != null)
            {
                // A null or empty parameter list is replaced with a new empty list before the
                // operation starts.
                if (operationParameters != null && operationParameters.Count > 0)
                {
                    opParams = operationParameters;
                }
                else
                {
                    opParams = new QUARATOR.Core.RNamedNullableValueList();
                }
                // Методом сервис локатора создаем реальный объект с интерфейсом активности
                var activity = QUARATOR.Unity.Core.ServiceLocator.Instance.Resolve<QUARATOR.Activity.OperationEngine.IOperationEngineActivity>();

                // Подписываемся на событие завершения операции, переданное в качестве параметра
                activity.Terminated += new QUARATOR.Activity.Core.TerminateEventHandler(handlerTerminate);
                // Вызов операции
                activity.Start(opInfo, opParams);
            }
        }

        #region Выбор счетов

        /// <summary>
        /// Запуск операции выбора счета по дебету документа
        /// </summary>
        void selectDebit()
        {
            var opParam = new QUARATOR.Core.RNamedNullableValueList();
            // Every account-picker call sends SelectObject set to true.
            var param = new QUARATOR.Core.RNamedNullableValue("SelectObject", new QUARATOR.Core.BoolWrapper(true));
            opParam.Add(param);
            // The first five characters of the current number are sent as AccountBalance, or the
            // first three when it has three or four. For example, "12345678" sends "12345" and
            // "1234" sends "123"; shorter numbers send no AccountBalance.
            if (DebitAccountNumber.Length >= 5)
            {
                param = new QUARATOR.Core.RNamedNullableValue("AccountBalance", new QUARATOR.Core.StringWrapper(DebitAccountNumber.Substring(0, 5)));
                opParam.Add(param);
            }
            else if (DebitAccountNumber.Length >= 3)
            {
                param = new QUARATOR.Core.RNamedNullableValue("AccountBalance", new QUARATOR.Core.StringWrapper(DebitAccountNumber.Substring(0, 3)));
                opParam.Add(param);
            }
            // selectDebit_Terminated receives the result through the Terminated event subscribed
            // in ExecuteTypicalOperation.
            ExecuteTypicalOperation(QUARATOR.Business.TypeManager.TypicalOperationSystemName.SelectDoc, opParam, selectDebit_Terminated);
        }

        /// <summary>
        /// Выбор счета по дебету документа
        /// </summary>
        /// <param name="sender"></param>
        void selectDebit_Terminated(QUARATOR.Activity.Core.IActivity sender)
        {
            // Only an OK result is used. Its Value is converted to a decimal account ID, and IDs
            // of zero or less are ignored.
            if (sender.Result.Status == QUARATOR.Activity.Core.ActivityResultStatus.OK)
            {
                string accountString = ((QUARATOR.Business.BankOperation.IBankOperationResult)sender.Result.ResultObject).Value.ToString();
                // Any exception from conversion, loading or the property setter is caught and
                // ignored.
                try
                {
                    decimal account = Convert.ToDecimal(((QUARATOR.Business.BankOperation.IBankOperationResult)sender.Result.ResultObject).Value);
                    if (account > 0)
                    {
                        RAccount selectedAccount = RBusinessObjectFactory.Current.GetObject(account, typeof(RAccount)) as RAccount;
                        selectedAccount.Load();
                        // The chosen account's Name goes through DebitAccountNumber's setter, so
                        // lookup, validation, currency and amount recalculation run just as they
                        // do for a typed number.
                        DebitAccountNumber = selectedAccount.Name;
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Запуск операции выбора счета по кредиту документа
        /// </summary>
        void selectMiddle()
        {
            var opParam = new QUARATOR.Core.RNamedNullableValueList();
            var param = new QUARATOR.Core.RNamedNullableValue("SelectObject", new QUARATOR.Core.BoolWrapper(true));
            opParam.Add(param);
            // Uses the same five-or-three-character AccountBalance rule as selectDebit, applied to
            // the middle account number.
            if (MiddleAccountNumber.Length >= 5)
            {
                param = new QUARATOR.Core.RNamedNullableValue("AccountBalance", new QUARATOR.Core.StringWrapper(MiddleAccountNumber.Substring(0, 5)));
                opParam.Add(param);
            }
            else if (MiddleAccountNumber.Length >= 3)
            {
                param = new QUARATOR.Core.RNamedNullableValue("AccountBalance", new QUARATOR.Core.StringWrapper(MiddleAccountNumber.Substring(0, 3)));
                opParam.Add(param);
            }
            ExecuteTypicalOperation(QUARATOR.Business.TypeManager.TypicalOperationSystemName.SelectDoc, opParam, selectMiddle_Terminated);
        }

        /// <summary>
        /// Выбор счета по кредиту документа (на списание и соответственно по дебету документа на зачисление)
        /// </summary>
        /// <param name="sender"></param>
        void selectMiddle_Terminated(QUARATOR.Activity.Core.IActivity sender)
        {
            // Handles an OK result the same way as selectDebit_Terminated, but the loaded
            // account's Name is assigned to MiddleAccountNumber.
            if (sender.Result.Status == QUARATOR.Activity.Core.ActivityResultStatus.OK)
            {
                string accountString = ((QUARATOR.Business.BankOperation.IBankOperationResult)sender.Result.ResultObject).Value.ToString();
                try
                {
                    decimal account = Convert.ToDecimal(((QUARATOR.Business.BankOperation.IBankOperationResult)sender.Result.ResultObject).Value);
                    if (account > 0)
                    {
                        RAccount selectedAccount = RBusinessObjectFactory.Current.GetObject(account, typeof(RAccount)) as RAccount;
                        selectedAccount.Load();
                        // Going through MiddleAccountNumber's setter requires the chosen account
                        // to be Closed and updates both orders' middle side.
                        MiddleAccountNumber = selectedAccount.Name;
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Запуск операции выбора счета по кредиту документа на зачисление
        /// </summary>
        void selectCredit()
        {
            var opParam = new QUARATOR.Core.RNamedNullableValueList();
            var param = new QUARATOR.Core.RNamedNullableValue("SelectObject", new QUARATOR.Core.BoolWrapper(true));
            opParam.Add(param);
            // Uses the same five-or-three-character AccountBalance rule as selectDebit, applied to
            // the credit account number.
            if (CreditAccountNumber.Length >= 5)
            {
                param = new QUARATOR.Core.RNamedNullableValue("AccountBalance", new QUARATOR.Core.StringWrapper(CreditAccountNumber.Substring(0, 5)));
                opParam.Add(param);
            }
            else if (CreditAccountNumber.Length >= 3)
            {
                param = new QUARATOR.Core.RNamedNullableValue("AccountBalance", new QUARATOR.Core.StringWrapper(CreditAccountNumber.Substring(0, 3)));
                opParam.Add(param);
            }
            ExecuteTypicalOperation(QUARATOR.Business.TypeManager.TypicalOperationSystemName.SelectDoc, opParam, selectCredit_Terminated);
        }

        /// <summary>
        /// Выбор счета по кредиту документа на зачисление
        /// </summary>
        /// <param name="sender"></param>
        void selectCredit_Terminated(QUARATOR.Activity.Core.IActivity sender)
        {
            // Handles an OK result the same way as selectDebit_Terminated, but the loaded
            // account's Name is assigned to CreditAccountNumber.
            if (sender.Result.Status == QUARATOR.Activity.Core.ActivityResultStatus.OK)
            {
                string accountString = ((QUARATOR.Business.BankOperation.IBankOperationResult)sender.Result.ResultObject).Value.ToString();
                try
                {
                    decimal account = Convert.ToDecimal(((QUARATOR.Business.BankOperation.IBankOperationResult)sender.Result.ResultObject).Value);
                    if (account > 0)
                    {
                        RAccount selectedAccount = RBusinessObjectFactory.Current.GetObject(account, typeof(RAccount)) as RAccount;
                        selectedAccount.Load();
                        // Going through CreditAccountNumber's setter requires the chosen account
                        // to be Opened and recalculates the amounts from the credit side.
                        CreditAccountNumber = selectedAccount.Name;
                    }
                }
                catch { }
            }
        }

        #endregion

        /// <summary>
        /// Пересчет нац. суммы для первого документа
        /// </summary>
        /// <param name="sum">Сумма (например дебетовая) первого документа</param>
        void calcFirstNationalAmount(ISum sum)
        {
            // A resident-currency sum passes through unchanged. Otherwise the adapter, already
            // dated, is pointed at the sum's currency and the amount is multiplied by its Course,
            // e.g. 50 at Course 2.5 gives 125. A null Amount gives a null national amount.
            if (sum.Currency.ID == RCurrency.ResidentCurrency.ID)
            {
                FirstNationalAmount = sum.Amount;
                return;
            }

            getFirstCourseAdapter.CurrencyID = sum.Currency.ID;
            getFirstCourseAdapter.Execute();
            FirstNationalAmount = sum.Amount * (decimal)getFirstCourseAdapter.Course;
        }

        /// <summary>
        /// Пересчет нац. суммы для второго документа
        /// </summary>
        /// <param name="sum">Сумма (например дебетовая) второго документа</param>
        void calcSecondNationalAmount(ISum sum)
        {
            // Mirrors calcFirstNationalAmount for the second order, using the second adapter and
            // its date and setting SecondNationalAmount.
            if (sum.Currency.ID == RCurrency.ResidentCurrency.ID)
            {
                SecondNationalAmount = sum.Amount;
                return;
            }

            getSecondCourseAdapter.CurrencyID = sum.Currency.ID;
            getSecondCourseAdapter.Execute();
            SecondNationalAmount = sum.Amount * (decimal)getSecondCourseAdapter.Course;
        }

        /// <summary>
        /// Пересчитать сумму sum2 исходя из суммы sum1 и курса адаптера, если валюты суммы не равны
        /// </summary>
        /// <param name="sum1">Первая сумма (например, дебетовая U из первого документа), на основе которой совершаются расчеты</param>
        /// <param name="sum2">Вторая сумма (например, дебетовая U из второго документа), которую и будем изменять</param>
        /// <param name="adapter">Адаптер для получения сумм, используемый для подсчетов</param>
        /// <param name="equal">Соответствующая нац. сумма, с которой будем сравнивать валюту</param>
        void calcSecondSum(ISum sum1, ISum sum2, RGetNationalAmountAdapter adapter, decimal? equal)
        {
            // Если валюта дебетовой первого документа равна валюте дебетовой второго документа
            if (sum1.Currency.ID == sum2.Currency.ID)
                sum2.Amount = sum1.Amount;
            else
            {
                // When the currencies differ, sum1's amount is not read; sum2 is derived from the
                // national amount instead. Callers therefore compute that national amount from
                // sum1's value just before calling. A resident sum2 takes the national amount
                // directly; a foreign sum2 takes the national amount divided by its own Course,
                // e.g. 9000 at Course 100 gives 90.
                if (sum2.Currency.ID == RCurrency.ResidentCurrency.ID)
                    sum2.Amount = equal;
                else
                {
                    adapter.CurrencyID = sum2.Currency.ID;
                    adapter.Execute();
                    // The adapter is left pointing at sum2's currency, so the next calc call sets
                    // CurrencyID again before it executes.
                    sum2.Amount = equal / (decimal)adapter.Course;
                }
            }
        }

        #region Служебные методы

        /// <summary>
        /// Функия возвращает счет, зная его номер
        /// </summary>
        /// <param name="p_AccountNumber"></param>
        /// <param name="p_State"></param>
        /// <returns></returns>
        RAccount GetAccountByNumber(string p_AccountNumber, AccountState p_State)
        {
            RAccount account = null;
            // Returns null when no account ID matches the number in the given state. A found
            // account is loaded first, so callers can read its state, comment, currency and owner.
            decimal? accountID = RAccount.GetAccountIDByName(p_AccountNumber, p_State);
            if (accountID != null)
            {
                account = RBusinessObjectFactory.Current.GetObject((decimal)accountID, typeof(RAccount)) as RAccount;
                account.Load();
            }
            return account;
        }

        #endregion

        #region Служебные методы для проверок

        void checkDebitName()
        {
            // Each check records or clears an error keyed by the property name, so a later valid
            // value removes the earlier error.
            if (DebitName.Length == 0)
                AddError("DebitName", "Не заполнено наименование плательщика в документе для зачисления");
            else
                RemoveError("DebitName");
        }

        void checkMiddleName()
        {
            if (MiddleName.Length == 0)
                AddError("MiddleName", "Не заполнено наименование счета, по которому нужно провести зачисление и списание");
            else
                RemoveError("MiddleName");
        }

        void checkCreditName()
        {
            if (CreditName.Length == 0)
                AddError("CreditName", "Не заполнено наименование получателя в документе на списание");
            else
                RemoveError("CreditName");
        }

        void checkFirstDate()
        {
            // FirstDate reads the order's Date, so this check depends on what that property
            // returns for an unset date.
            if (FirstDate == null)
                AddError("FirstDate", "Не заполнена дата документа на списание");
            else
                RemoveError("FirstDate");
        }

        void checkSecondDate()
        {
            if (SecondDate == null)
                AddError("SecondDate", "Не заполнена дата документа на зачисление");
            else
                RemoveError("SecondDate");
        }

        void checkFirstDescription()
        {
            if (FirstDescription.Length == 0)
                AddError("FirstDescription", "Не заполнено назначение платежа документа для зачисления");
            else
                RemoveError("FirstDescription");
        }

        void checkSecondDescription()
        {
            if (SecondDescription.Length == 0)
                AddError("SecondDescription", "Не заполнено назначение платежа документа на списание");
            else
                RemoveError("SecondDescription");
        }

        void checkDebitSumma()
        {
            // Null, zero and negative amounts are errors; only a positive amount passes.
            if (DebitAmount == null || (DebitAmount <= 0 && DebitAmount != null))
                AddError("DebitAmount", "Сумма по дебету документа на зачисление должна быть положительной");
            else
                RemoveError("DebitAmount");
        }

        void checkMiddleSumma()
        {
            if (MiddleAmount == null || (MiddleAmount <= 0 && MiddleAmount != null))
                AddError("MiddleAmount", "Сумма оборота по закрытому счету должна быть положительной");
            else
                RemoveError("MiddleAmount");
        }

        void checkCreditSumma()
        {
            if (CreditAmount == null || (CreditAmount <= 0 && CreditAmount != null))
                AddError("CreditAmount", "Сумма по кредиту документа на списание должна быть положительной");
            else
                RemoveError("CreditAmount");
        }

        void checkDebitAccountNumber()
        {
            // Relies on the flag set in DebitAccountNumber's setter, not on the stored number, so
            // an unknown number and an account in the wrong state give the same error.
            if (!m_bIsCorrectDebit)
                AddError("DebitAccountNumber", "По дебету должен быть указан зарегистрированный действующий счет");
            else
                RemoveError("DebitAccountNumber");
        }

        void checkMiddleAccountNumber()
        {
            // Fails when the middle account is missing, unknown or not Closed, as recorded by
            // MiddleAccountNumber's setter.
            if (!m_bIsCorrectMiddle)
                AddError("MiddleAccountNumber", "Для операции списания и зачисления должен быть указан зарегистрированный закрытый счет");
            else
                RemoveError("MiddleAccountNumber");
        }

        void checkCreditAccountNumber()
        {
            // Fails when the credit account is missing, unknown or not Opened, as recorded by
            // CreditAccountNumber's setter.
            if (!m_bIsCorrectCredit)
                AddError("CreditAccountNumber", "По кредиту должен быть указан зарегистрированный действующий счет");
            else
                RemoveError("CreditAccountNumber");
        }

        #endregion
    }
}
