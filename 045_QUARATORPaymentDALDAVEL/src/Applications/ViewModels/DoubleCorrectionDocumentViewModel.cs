using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Activity.OperationEngine;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Money;
using QUARATOR.Business.Payment;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Unity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.BankOperation;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.CommercialPayment;
using QUARATOR.Business.Accounting;
using QUARATOR.Payment.DALDAVEL.Applications.Activities;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Модель представления формирования документа со СТОРНО
    /// </summary>
    internal class DoubleCorrectionDocumentViewModel : RBaseEditablePhaseViewModel
    {
        #region Поля

        /// <summary>
        /// Активность формирования документа со СТОРНО
        /// </summary>
        private DoubleCorresctionDocumentActivity objActivity;

        /// <summary>
        /// Провайдер доступа к данным
        /// </summary>
        private IRSaveProvider m_provider;
        /// <summary>
        /// Мемориальный ордер сторно
        /// </summary>
        private RMemorialOrder objStornoMemOrder;
        /// <summary>
        /// Мемориальный ордер исправления
        /// </summary>
        private RMemorialOrder objCorrectionMemOrder;
        /// <summary>
        /// Документ-основание
        /// </summary>
        private RAccountingTransaction objAccountingDoc;

        /// <summary>
        /// Корректность счета по дебиту
        /// </summary>
        private bool m_bIsCorrectDebit;
        /// <summary>
        /// Корректность счета по кредиту
        /// </summary>
        private bool m_bIsCorrectCredit;
        /// <summary>
        /// Сумма в национальной валюте
        /// </summary>
        private decimal? nNationalAmount;


        /// <summary>
        /// Тек. адаптер получения курса для счета
        /// </summary>
        private RGetNationalAmountAdapter getCourseAdapter;

        /// <summary>
        /// Была ли нажата кнопка ОК на форме
        /// </summary>
        private bool m_bOkPressed;

        /// <summary>
        /// Признак Документа
        /// </summary>
        private string m_sDocumentFlag;

        /// <summary>
        ///  Адаптер создания бух. документа
        /// </summary>
        private MakeUchDocForMemorialDocument makeUchDocAdapter;

        /// <summary>
        /// ФХТП для сторно-операции
        /// </summary>
        private decimal m_nStornoFHTP;

        /// <summary>
        /// ФХТП для исправительной операции
        /// </summary>
        private decimal m_nCorrFHTP;

        /// <summary>
        /// ИД бух. документа 1
        /// </summary>
        private decimal m_nUchDocID1;

        /// <summary>
        /// ИД бух. документа 2
        /// </summary>
        private decimal m_nUchDocID2;
        #endregion

        #region Конструктор

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="activity">Активность формирования двойного документа</param>
        public DoubleCorrectionDocumentViewModel(IActivity activity)
            : base(activity)
        {
            // конвертируем активность
            this.objActivity = (DoubleCorresctionDocumentActivity)this.Activity;

            // получаем провайдер
            this.m_provider = REnvironment.Current.SaveProviderPool.GetProvider();

            // загружаем проводку
            if (objActivity.FDIDValue != null && objActivity.FDIDValue > 0)
            {
                objAccountingDoc = RBusinessObjectFactory.Current.GetObject(objActivity.FDIDValue, typeof(RAccountingTransaction)) as RAccountingTransaction;
                objAccountingDoc.Load();
            }

            // работа с документом для исправления
            if (objActivity.IsCorrectionValue != null && objActivity.IsCorrectionValue > 0)
            {
                // проверяем заранее параметры на корректность
                if (objActivity.CorrectingMemorialTypeID == 0)
                {
                    //не указан ИД типового мемориального ордера
                    RErrorCollection errCollNotAssign = new RErrorCollection();
                    errCollNotAssign.Add(new RError("TEXT", "Не задан параметр CorrSVTP - ИД Типового исправительного мемориального ордера для проводки по исправительному МО"));
                    this.ScriptState.ErrorCollection.AddRange(errCollNotAssign);
                    // запрещаем дальнейшее выполнение 
                    base.Activity.Terminate();
                    // The activity is terminated and construction stops here, so the later fields
                    // such as the adapter and FHTP values are never initialised.
                    return;
                }

                // загружаем типовой док.
                RTypicalMemorialOrder objTypicalCorrMemOrder = RBusinessObjectFactory.Current.GetObject(objActivity.CorrectingMemorialTypeID, typeof(RTypicalMemorialOrder)) as RTypicalMemorialOrder;
                objTypicalCorrMemOrder.Load();

                // если документ указан, то его надо подгрузить
                if (objActivity.CorrIDValue != null && objActivity.CorrIDValue > 0)
                {
                    objCorrectionMemOrder = RBusinessObjectFactory.Current.GetObject(objActivity.CorrIDValue.Value, typeof(RMemorialOrder)) as RMemorialOrder;
                    objCorrectionMemOrder.Load();

                    //адаптер-расчетчик национальной суммы
                    getCourseAdapter = new RGetNationalAmountAdapter(objCorrectionMemOrder.ValueDate);
                }
                else
                {
                    //формируем мемордер для исправления
                    objCorrectionMemOrder = RBusinessObjectFactory.Current.CreateObject(objTypicalCorrMemOrder.ObjectTypeID) as RMemorialOrder;
                    objCorrectionMemOrder.New = true;

                    //привязываем объект к типовому мемордеру
                    objCorrectionMemOrder.TypicalMemorialOrder = objTypicalCorrMemOrder;

                    //привязываем мемордер к входному документу-основанию
                    objCorrectionMemOrder.FinDocument = objAccountingDoc;

                    //заполняем стандартные поля дата, датавремя
                    //по умолчанию ставим текущий день
                    objCorrectionMemOrder.ValueDate = REnvironment.Current.OperDate;
                    objCorrectionMemOrder.CreateDate = DateTime.Now;
                    objCorrectionMemOrder.User = REnvironment.Current.User;
                    objCorrectionMemOrder.Bank = REnvironment.Current.SettlementBank;
                    objCorrectionMemOrder.Department = REnvironment.Current.Department;

                    //записываем номер ордера
                    objCorrectionMemOrder.Number = objTypicalCorrMemOrder.NumberTemplate.Interpret(REnvironment.Current.OperDate, new Dictionary<string, string>()).Value;

                    //адаптер-расчетчик национальной суммы
                    getCourseAdapter = new RGetNationalAmountAdapter(objCorrectionMemOrder.ValueDate);

                    //Naznach.Platej=полю Opis документа-основания
                    objCorrectionMemOrder.Assigment = objAccountingDoc.Assignment;

                    //расставим значения в дебет и кредит мемордера
                    objCorrectionMemOrder.Debit = (objAccountingDoc.CreditAccount) as RAccount;
                    objCorrectionMemOrder.Credit = (objAccountingDoc.DebitAccount) as RAccount;
                    // Assigning each property to itself runs its setter, which looks up the
                    // account by number, sets the open-account flag, validates, copies the account
                    // comment into the name and raises change notifications for the newly swapped
                    // accounts.
                    DebitAccountNumber = DebitAccountNumber;
                    CreditAccountNumber = CreditAccountNumber;
                    DebitName = DebitName;
                    CreditName = CreditName;
                    // The correcting order mirrors the source entry: its debit takes the source
                    // credit sum and its credit takes the source debit sum.
                    objCorrectionMemOrder.DebitSum = objAccountingDoc.CreditSum;
                    objCorrectionMemOrder.CreditSum = objAccountingDoc.DebitSum;
                    // Self-assignment of the amounts runs the setters, so each side is validated,
                    // the national amount is recalculated and the opposite sum is recomputed from
                    // the debit side first, then from the credit side.
                    DebitAmount = DebitAmount;
                    CreditAmount = CreditAmount;

                }
            }
            else
            {
                // документ для исправления не нужно отображать => убираем его
                this.objCorrectionMemOrder = null;
            }

            //работа с Типовым документом СТОРНО =АНАЛОГИЧНО
            if (objActivity.IsStornoValue != null && objActivity.IsStornoValue > 0)
            {
                // проверяем заранее параметры на корректность
                if (objActivity.STORNOTypeID == 0)
                {
                    // не указаны необходимые параметры
                    RErrorCollection errCollNotAssign = new RErrorCollection();
                    errCollNotAssign.Add(new RError("TEXT", "Не задан параметр StornoSVTP - ИД Типового мемориального ордера СТОРНО"));
                    this.ScriptState.ErrorCollection.AddRange(errCollNotAssign);
                    // запрещаем дальнейшее выполнение 
                    base.Activity.Terminate();
                    // Same early exit as for the correcting parameter. Any correcting order built
                    // above stays assigned.
                    return;
                }

                // загружаем типовой документ
                RTypicalMemorialOrder objTypicalStornoDoc = RBusinessObjectFactory.Current.GetObject(objActivity.STORNOTypeID, typeof(RTypicalMemorialOrder)) as RTypicalMemorialOrder;
                objTypicalStornoDoc.Load();

                // если документ указан, то его подгружаем
                if (objActivity.StornoIDValue != null && objActivity.StornoIDValue > 0)
                {
                    objStornoMemOrder = RBusinessObjectFactory.Current.GetObject(objActivity.StornoIDValue.Value, objTypicalStornoDoc.ObjectTypeID) as RMemorialOrder;
                    objStornoMemOrder.Load();

                }
                else
                {
                    // сформируем на базе типового документ СТОРНО
                    objStornoMemOrder = RBusinessObjectFactory.Current.CreateObject(objTypicalStornoDoc.ObjectTypeID) as RMemorialOrder;
                    objStornoMemOrder.New = true;
                    objStornoMemOrder.FinDocument = objAccountingDoc;

                    //заполняем стандартные поля дата, датавремя
                    //по умолчанию ставим текущий день
                    objStornoMemOrder.ValueDate = REnvironment.Current.OperDate;
                    objStornoMemOrder.CreateDate = DateTime.Now;
                    objStornoMemOrder.User = REnvironment.Current.User;
                    objStornoMemOrder.Bank = REnvironment.Current.SettlementBank;
                    objStornoMemOrder.Department = REnvironment.Current.Department;

                    //записываем номер ордера
                    objStornoMemOrder.Number = objTypicalStornoDoc.NumberTemplate.Interpret(REnvironment.Current.OperDate, new Dictionary<string, string>()).Value;

                    //привязываем мемордер к типовому мемордеру
                    objStornoMemOrder.TypicalMemorialOrder = objTypicalStornoDoc;
                    // ValueDate and Number are assigned a second time with the same values.
                    // Calling the number template again may advance a counter.
                    objStornoMemOrder.ValueDate = REnvironment.Current.OperDate;
                    objStornoMemOrder.Number = objTypicalStornoDoc.NumberTemplate.Interpret
                        (REnvironment.Current.OperDate, new Dictionary<string, string>()).Value;

                    //расставим значения в дебет и кредит мемордера 
                    objStornoMemOrder.Debit = (objAccountingDoc.CreditAccount) as RAccount;

                    // The account name is copied only when the source account exists. The check
                    // below still reports a missing account.
                    if (objAccountingDoc.CreditAccount != null)
                    {
                        objStornoMemOrder.DebitAccountName = objAccountingDoc.CreditAccount.Comment;
                    }

                    //Проверка 4. Проверяет  существование и состояние (открыт) 
                    //с/счета кредит исходного документа. 
                    checkStornoAccountNumber((objAccountingDoc.CreditAccount) as RAccount,
                                              "StornoDebit", "по дебету");

                    //расставим значения в дебет и кредит
                    objStornoMemOrder.Credit = (objAccountingDoc.DebitAccount) as RAccount;
                    if (objAccountingDoc.DebitAccount != null)
                    {
                        objStornoMemOrder.CreditAccountName = objAccountingDoc.DebitAccount.Comment;
                    }

                    //Проверка 4. Проверяет  существование и состояние (открыт) 
                    //с/счета дебет исходного документа. 
                    checkStornoAccountNumber((objAccountingDoc.DebitAccount) as RAccount,
                                              "StornoCredit", "по кредиту");
                    objStornoMemOrder.DebitSum = objAccountingDoc.CreditSum;
                    objStornoMemOrder.CreditSum = objAccountingDoc.DebitSum;
                    // The storno purpose combines the source document type name, its number, its
                    // operation date and the source purpose.
                    objStornoMemOrder.Assigment =
                        "Сторно документа: " + objAccountingDoc.TypicalAccountingTransactionDocument.Name +
                        " №" + objAccountingDoc.Number + " от " +
                        objAccountingDoc.OperDate.ToShortDateString() + ". " +
                        objAccountingDoc.Assignment;
                }
            }
            else
            {
                // документ сторно не нужно отображать => убираем его
                this.objStornoMemOrder = null;
            }

            // Starts false, so closing without a successful save reports a user cancel.
            this.m_bOkPressed = false;

            // этот адаптер создает необходимый бухгалтерский документ, 
            // чтобы привязать созданный типовой документ с вышестоящим документом (ENSD)
            this.makeUchDocAdapter = new MakeUchDocForMemorialDocument();
            
            // устанавливаем признак документа
            if (objActivity.DocFlagValue.Length > 0)
            {
                this.m_sDocumentFlag = objActivity.DocFlagValue;
            }
            else
            {
                this.m_sDocumentFlag = "10000";
            }

            // устанавливаем ФХТП для исправительной проводки
            if (this.objActivity.CorrFHTPValue.HasValue)
            {
                this.m_nCorrFHTP = this.objActivity.CorrFHTPValue.Value;
            }
            else
            {
                // Without a CorrFHTP parameter, the correcting entry uses 3.
                this.m_nCorrFHTP = 3;
            }

            // устанавливаем ФХТП для сторно-проводки
            if (this.objActivity.StornoFHTPValue.HasValue)
            {
                this.m_nStornoFHTP = this.objActivity.StornoFHTPValue.Value;
            }
            else
            {
                // Without a StornoFHTP parameter, the storno entry uses 3.
                this.m_nStornoFHTP = 3;
            }

            // определим ИД бух. документа и Признака документа
            if (this.objActivity.SEID != null && this.objActivity.SEID > 0)
            {
                // Existing accounting documents of the operation are ordered by sequence number.
                // The first supplies the document flag and ID1, and the second, if present,
                // supplies ID2. This overrides the DocFlag parameter and the "10000" default.
                RAccountingTransactionCollection uchDocColl = new RAccountingTransactionCollection();
                uchDocColl.OperationDocumentID = this.objActivity.SEID.Value;
                uchDocColl.Load();

                List<RAccountingTransaction> uchDocColl2 = uchDocColl.OrderBy(p => p.SequenceNumber).ToList();

                // With an empty collection, the flag keeps its earlier value and both IDs stay 0.
                if (uchDocColl2.Count > 0)
                {
                    this.m_sDocumentFlag = uchDocColl2[0].Flags;
                    this.m_nUchDocID1 = uchDocColl2[0].ID;                    
                    if (uchDocColl2.Count > 1)
                    {
                        this.m_nUchDocID2 = uchDocColl2[1].ID;
                    }
                }
            }

            // Errors raised while prefilling the form are discarded here, so the form opens clean.
            // Storno account checks call AddError, which appears to record errors through a
            // separate path.
            this.ErrorCollection.Clear();
        }
        #endregion

        #region Свойства

        /// <summary>
        /// Документ-основание
        /// </summary>
        public RAccountingTransaction AccountingDocument
        {
            get
            {
                return objAccountingDoc;
            }
        }

        /// <summary>
        /// Мемориальный ордер исправления
        /// </summary>
        public RMemorialOrder CorrectionOrder
        {
            get
            {
                return objCorrectionMemOrder;
            }
        }

        /// <summary>
        /// Мемориальный ордер сторно
        /// </summary>
        public RMemorialOrder Storno
        {
            get
            {
                return objStornoMemOrder;
            }
        }

        /// <summary>
        /// Доступна ли часть формы с документом для исправления
        /// </summary>
        public bool IsCorrectionEnabled
        {
            get
            {
                return this.CorrectionOrder != null;
            }
        }

        /// <summary>
        /// Доступна ли часть формы с документом для сторно
        /// </summary>
        public bool IsStornoEnabled
        {
            get
            {
                return this.Storno != null;
            }
        }

        /// <summary>
        /// Свойство для номера счета по дебиту
        /// </summary>
        public string DebitAccountNumber
        {
            get
            {
                if (this.CorrectionOrder != null && this.CorrectionOrder.Debit != null)
                {
                    return this.CorrectionOrder.Debit.Name;
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                // если документ исправительный не указан или номер пустой, то счет не ищем
                if (this.CorrectionOrder != null && value != null && value.Length > 0)
                {
                    // The lookup only finds open accounts, so a found account is always open and a
                    // closed or unknown number gives null.
                    RAccount acc = GetAccountByNumber(value);
                    if (acc != null)
                    {
                        if (acc.ApplicationState == AccountState.Opened)
                        {
                            this.m_bIsCorrectDebit = true;
                        }
                        else
                        {
                            m_bIsCorrectDebit = false;
                        }

                        // The account is set before DebitName is assigned, so the name setter's
                        // validation sees the new account.
                        this.CorrectionOrder.Debit = acc;
                        // если счет по дебиту указан правильный, то название счета по дебиту задаем комментарием указанного IFOPS
                        this.DebitName = acc.Comment;
                    }
                    else
                    {
                        m_bIsCorrectDebit = false;
                    }
                }

                // проверяем дебетовый счет
                this.checkDebitAccountNumber();

                // обновляем окно
                this.RaisePropertyChanged(() => this.DebitAccountNumber);
                RaisePropertyChanged(() => DebitName);
            }
        }

        /// <summary>
        /// Свойство для номера счета по кредиту
        /// </summary>
        public string CreditAccountNumber
        {
            get
            {
                if (this.CorrectionOrder != null && this.CorrectionOrder.Credit != null)
                {
                    return this.CorrectionOrder.Credit.Name;
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                // если документ исправительный не указан или номер пустой, то счет не ищем
                if (this.CorrectionOrder != null && value != null && value.Length > 0)
                {
                    RAccount acc = GetAccountByNumber(value);
                    if (acc != null)
                    {
                        if (acc.ApplicationState == AccountState.Opened)
                        {
                            this.m_bIsCorrectCredit = true;
                        }
                        else
                        {
                            m_bIsCorrectCredit = false;
                        }
                        // если счет по кредиту указан правильный, то название счета по кредиту задаем комментарием указанного IFOPS
                        this.CreditName = acc.Comment;
                        CorrectionOrder.Credit = acc;

                    }
                    else
                    {
                        m_bIsCorrectCredit = false;
                    }
                }
                this.checkCreditAccountNumber();

                // обновляем окно
                this.RaisePropertyChanged(() => this.CreditAccountNumber);
                RaisePropertyChanged(() => CreditName);
            }
        }

        /// <summary>
        /// Свойство для наименования счета по дебиту
        /// </summary>
        public string DebitName
        {
            get
            {
                if (this.CorrectionOrder != null)
                {
                    return this.CorrectionOrder.DebitAccountName;
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                // если документ исправительный не указан, то ничего не делаем
                if (this.CorrectionOrder != null)
                {
                    // The value is trimmed so the account name never keeps leading or trailing
                    // spaces. A null value throws here.
                    this.CorrectionOrder.DebitAccountName = value.Trim();
                    this.checkDebitName();
                    // обновляем окно
                    this.RaisePropertyChanged(() => this.DebitName);
                }
            }
        }

        /// <summary>
        /// Свойство для наименования счета по кредиту
        /// </summary>
        public string CreditName
        {
            get
            {
                if (this.CorrectionOrder != null)
                {
                    return this.CorrectionOrder.CreditAccountName;
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                //trim нужен для того, чтобы в 
                //наименования счетов не попадали пробелы.

                // если документ исправительный не указан, то ничего не делаем
                if (this.CorrectionOrder != null)
                {
                    this.CorrectionOrder.CreditAccountName = value.Trim();
                    this.checkCreditName();
                    // обновляем окно
                    this.RaisePropertyChanged(() => this.CreditName);
                }
            }
        }

        /// <summary>
        /// Свойство для суммы по дебиту
        /// </summary>
        public decimal? DebitAmount
        {
            get
            {
                if (this.CorrectionOrder != null)
                {
                    return this.CorrectionOrder.DebitSum.Amount;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // если документ исправительный не указан, то ничего не делаем
                if (this.CorrectionOrder != null)
                {
                    //присваиваем свойству значение
                    this.CorrectionOrder.DebitSum.Amount = value;

                    this.checkDebitSumma();

                    //расчитывается сумма в нацвалюте по дебету 
                    this.calcNationalAmount(objCorrectionMemOrder.DebitSum);
                    //рассчитывается вторая сумма в связи с изменением поля первой
                    this.calcSecondSum(objCorrectionMemOrder.DebitSum, objCorrectionMemOrder.CreditSum);

                    // делаем проверку на противоположную сумму
                    this.checkCreditSumma();

                    this.RaisePropertyChanged(() => this.DebitAmount);
                    this.RaisePropertyChanged(() => this.CreditAmount);
                }
            }

        }

        /// <summary>
        /// Свойство для суммы по кредиту
        /// </summary>
        public decimal? CreditAmount
        {
            get
            {
                if (this.CorrectionOrder != null)
                {
                    return this.CorrectionOrder.CreditSum.Amount;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // если документ исправительный не указан, то ничего не делаем
                if (this.CorrectionOrder != null)
                {
                    this.CorrectionOrder.CreditSum.Amount = value;

                    this.checkCreditSumma();

                    //расчитывается сумма в нацвалюте
                    this.calcNationalAmount(objCorrectionMemOrder.CreditSum);
                    //рассчитывается вторая сумма в связи с изменением поля первой
                    this.calcSecondSum(objCorrectionMemOrder.CreditSum, objCorrectionMemOrder.DebitSum);

                    // делаем проверку на противоположную сумму
                    this.checkDebitSumma();

                    this.RaisePropertyChanged(() => this.CreditAmount);
                    this.RaisePropertyChanged(() => this.DebitAmount);
                }
            }
        }

        /// <summary>
        /// Назначение платежа исправительного документа
        /// </summary>
        public string Assigment
        {
            get
            {
                if (this.CorrectionOrder != null)
                {
                    return this.CorrectionOrder.Assigment;
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                // если документ исправительный не указан, то ничего не делаем
                if (this.CorrectionOrder != null)
                {

                    this.CorrectionOrder.Assigment = value;
                    this.checkAssigment();
                    this.RaisePropertyChanged(() => this.Assigment);
                }
            }
        }

        /// <summary>
        /// Назначение платежа сторно - документа
        /// </summary>
        public string StornoAssigment
        {
            get
            {
                if (this.Storno != null)
                {
                    return this.Storno.Assigment;
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                // если документ сторно не указан, то ничего не делаем
                if (this.Storno != null)
                {

                    this.Storno.Assigment = value;
                    this.checkStornoAssigment();
                    this.RaisePropertyChanged(() => this.StornoAssigment);
                }
            }
        }

        #region Команды

        /// <summary>
        /// Выбор дебетового счета
        /// </summary>
        public ICommand SelectDebitCommand
        {
            get
            {
                // A new command object is returned on each read.
                return new RDelegateCommand(() => this.selectDebit());
            }
        }
        /// <summary>
        /// Выбор кредитового счета
        /// </summary>
        public ICommand SelectCreditCommand
        {
            get
            {
                return new RDelegateCommand(() => this.selectCredit());
            }
        }
        /// <summary>
        /// Закрытие формы со старыми параметрами
        /// </summary>
        public ICommand СloseFormCommand
        {
            get
            {
                return new RDelegateCommand(() => this.closeForm());
            }
        }

        /// <summary>
        /// Сохранить данные в форме
        /// </summary>
        public ICommand SaveFormCommand
        {
            get
            {
                return new RDelegateCommand(() => this.saveForm());
            }
        }
        #endregion
        #endregion

        #region Методы

        /// <summary>
        /// Проверка Назначение платежа исправительного документа
        /// </summary>
        private void checkAssigment()
        {
            // если документ исправительный не указан, то ничего не делаем
            if (!this.IsCorrectionEnabled)
            {
                return;
            }

            if (this.Assigment.Length == 0)
            {
                this.AddError("Assigment", "Не заполнено назначение платежа исправительного документа");
            }
            else
            {
                this.RemoveError("Assigment");
            }
        }

        /// <summary>
        /// Проверка Назначение платежа сторно-документа
        /// </summary>
        private void checkStornoAssigment()
        {
            // если документ сторно не указан, то ничего не делаем
            if (!this.IsStornoEnabled)
            {
                return;
            }

            if (this.StornoAssigment.Length == 0)
            {
                this.AddError("StornoAssigment", "Не заполнено назначение платежа сторно-документа");
            }
            else
            {
                this.RemoveError("StornoAssigment");
            }
        }

        /// <summary>
        /// коорексия счета по дебиту
        /// </summary>
        private void checkDebitName()
        {
            // если документ исправительный не указан, то ничего не делаем
            if (!this.IsCorrectionEnabled)
            {
                return;
            }

            if (this.DebitName.Length == 0)
            {
                this.AddError("DebitName", "Не заполнено наименование счета по дебету");
            }
            else
            {
                this.RemoveError("DebitName");
            }
        }

        /// <summary>
        /// коорексия счета по кредиту
        /// </summary>
        private void checkCreditName()
        {
            // если документ исправительный не указан, то ничего не делаем
            if (!this.IsCorrectionEnabled)
            {
                return;
            }

            if (this.CreditName.Length == 0)
            {
                this.AddError("CreditName", "Не заполнено наименование счета по кредиту");
            }
            else
            {
                this.RemoveError("CreditName");
            }
        }

        /// <summary>
        /// Проверка счетов сторнируемого документа на состояние.
        /// Счет должен быть в состоянии Открыт
        /// </summary>
        private void checkStornoAccountNumber(RAccount p_objAcc, string p_sLabel, string p_sComment)
        {
            // A null account, or any state other than Open, blocks the storno with an error tied
            // to the given label.
            if (p_objAcc == null || (p_objAcc != null && p_objAcc.ApplicationState != AccountState.Opened))
            {
                AddError(p_sLabel, "Счет " + p_sComment +
                    " должен быть зарегистрирован и открыт. Невозможно создать документ сторно");
                return;
            }

            RemoveError(p_sLabel);
        }

        /// <summary>
        /// коорексия номера счета по дебиту
        /// </summary>
        private void checkDebitAccountNumber()
        {
            // если документ исправительный не указан, то ничего не делаем
            if (!this.IsCorrectionEnabled)
            {
                return;
            }

            if (!this.m_bIsCorrectDebit)
            {
                this.AddError("DebitAccountNumber", "По дебету должен быть указан зарегистрированный действующий счет");
                return;
            }
            else
            {
                this.RemoveError("DebitAccountNumber");
            }
        }

        /// <summary>
        /// коорексия номера счета по кредиту
        /// </summary>
        private void checkCreditAccountNumber()
        {
            // если документ исправительный не указан, то ничего не делаем
            if (!this.IsCorrectionEnabled)
            {
                return;
            }

            if (!this.m_bIsCorrectCredit)
            {
                this.AddError("CreditAccountNumber", "По кредиту должен быть указан зарегистрированный действующий счет");
                return;
            }
            else
            {
                this.RemoveError("CreditAccountNumber");
            }
        }

        /// <summary>
        /// Проверка суммы по дебиту
        /// </summary>
        private void checkDebitSumma()
        {
            // если документ исправительный не указан, то ничего не делаем
            if (!this.IsCorrectionEnabled)
            {
                return;
            }

            // Null, zero and negative amounts are all rejected.
            if (!this.DebitAmount.HasValue || this.DebitAmount <= 0)
            {
                this.AddError("DebitAmount", "Сумма по дебету должна быть положительной");
                return;
            }
            else
            {
                this.RemoveError("DebitAmount");
            }
        }

        /// <summary>
        /// Проверка суммы по кредиту
        /// </summary>
        private void checkCreditSumma()
        {
            // если документ исправительный не указан, то ничего не делаем
            if (!this.IsCorrectionEnabled)
            {
                return;
            }

            if (!this.CreditAmount.HasValue || this.CreditAmount <= 0)
            {
                this.AddError("CreditAmount", "Сумма по кредиту должна быть положительной");
                return;
            }
            else
            {
                this.RemoveError("CreditAmount");
            }
        }

        /// <summary>
        /// Расчет второй суммы - кросс-курс
        /// </summary>
        /// <param name="sum1">первая сумма</param>
        /// <param name="sum2">вторая сумма</param>
        private void calcSecondSum(ISum sum1, ISum sum2)
        {
            //если валюты совпадают, то пересчитывать не нужно
            if (sum1.Currency.ID == sum2.Currency.ID)
            {
                // With the same currency on both sides the amounts are simply copied, so the debit
                // and credit always stay equal.
                sum2.Amount = sum1.Amount;
                return;
            }

            //если вторая сумма в нацвалюте, то берем сумму в нацвалюте
            if (sum2.Currency.ID == RCurrency.ResidentCurrency.ID)
            {
                // When the second sum is in the resident currency, the stored national amount is
                // used as is, with no rate lookup.
                sum2.Amount = this.nNationalAmount;
                return;
            }
            this.getCourseAdapter.CurrencyID = sum2.Currency.ID;
            this.getCourseAdapter.Execute();

            // Cross rate: the national amount divided by the rate of the second currency. For
            // example, a national amount of 9000 at a rate of 90 gives 100 in the second currency.
            // This relies on calcNationalAmount having run first for the first sum.
            sum2.Amount = this.nNationalAmount / (Decimal)getCourseAdapter.Course;
        }

        /// <summary>
        /// Расчет суммы в бух. валюте - перемножение курса на первую сумму
        /// </summary>
        /// <param name="sum">сумма для расчета</param>
        private void calcNationalAmount(ISum sum)
        {
            //если операция в нацвалюте, то считать ее не нужно
            if (sum.Currency.ID == RCurrency.ResidentCurrency.ID)
            {
                this.nNationalAmount = sum.Amount;
                return;
            }

            getCourseAdapter.CurrencyID = sum.Currency.ID;
            getCourseAdapter.Execute();

            // National amount is the amount times the rate. For example, 100 at a rate of 90 gives
            // 9000. A null amount stays null.
            this.nNationalAmount = sum.Amount * (Decimal)getCourseAdapter.Course;
        }

        /// <summary>
        /// Закрываем окно со старыми данными 
        /// </summary>
        private void closeForm()
        {
            // The same close path as the window's close button, so cancel is recorded when OK was
            // not pressed.
            OnCloseCommand();
        }

        /// <summary>
        /// Переопределение команды закрытия формы в случае
        /// нажатия на кнопку закрытия формы
        /// </summary>
        protected override void OnCloseCommand()
        {
            base.OnCloseCommand();
            
            // Cancel is reported only if the OK path did not set the flag before closing.
            if (!m_bOkPressed)
            {
                ErrorCollection.Add(RError.USER_CANCEL);
            }
        }

        /// <summary>
        /// Сохранение формы
        /// </summary>
        private void saveForm()
        {
            // Validation runs first, and any temporary error stops the save before a transaction
            // is opened.
            OnValidate();

            if (GetTemporaryErrors.Count > 0)
            {
                ShowErrors(GetTemporaryErrors);
                return;
            }

            // Both orders, the operation document and the accounting documents are saved in one
            // transaction, so either all of them are stored or none are.
            try
            {
                // начинаем транзакцию
                this.m_provider.BeginTransaction(this.ScriptState);

                // пытаемся сохранить документы
                if (this.IsCorrectionEnabled)
                {
                    this.CorrectionOrder.Save(this.m_provider);
                }

                if (this.IsStornoEnabled)
                {
                    this.Storno.Save(this.m_provider);
                }

                // создаем операционный и бух.документы
                makeOperationDocument();

                // коммитим транзакцию
                this.m_provider.Commit();

                // The flag is set before closing so that OnCloseCommand does not add a user-cancel
                // error.
                this.m_bOkPressed = true;

                // закрываем окно
                this.CloseCommand.Execute(null);
                this.OnOkCommand();
            }
            catch (RGeneralException ex)
            {
                // When the user accepts the shown errors, the operation document is still created
                // and the transaction is committed, just as in the normal path. Otherwise
                // everything is rolled back.
                if (this.ShowErrors(ex.ErrorCollection))
                {
                    try
                    {
                        // создаем операционный и бух.документы
                        makeOperationDocument();

                        // коммитим транзакцию
                        this.m_provider.Commit();
                    }
                    catch (Exception innerEx)
                    {
                        this.m_provider.Rollback();
                        RGeneralException innerException = innerEx as RGeneralException ?? new RGeneralException(string.Empty, innerEx);
                        this.ShowErrors(innerException.ErrorCollection);
                        return;
                    }

                    this.m_bOkPressed = true;

                    // закрываем окно
                    this.CloseCommand.Execute(null);
                }
                else
                {
                    // откатываем транзакцию
                    this.m_provider.Rollback();
                }
            }
            catch (Exception ex)
            {
                m_provider.Rollback();
                // A non-domain exception is wrapped so it can be shown through the same error
                // collection display.
                RGeneralException newException = new RGeneralException(string.Empty, ex);
                this.ShowErrors(newException.ErrorCollection);
            }
        }

        /// <summary>
        /// Делаем операционный документ для задач менеджера по документам
        /// </summary>
        private void makeOperationDocument()
        {
            // 3.26.Создаем операционный и бух.документы
            decimal? operID = objActivity.SEID;
            // A new operation document is created only when the script has none yet. Otherwise the
            // SEID passed to the activity is reused as the operation ID.
            if (objActivity.ScriptState.OperDocCount == 0)
            {
                // создаем операционный документ
                IBankOperation objBankOperation = this.ScriptState.BankOperation;
                ROperationDocument objOperationDocument = new ROperationDocument(objBankOperation);
                objOperationDocument.New = true;

                // привязываем созданные документы к операционному
                if (this.IsCorrectionEnabled)
                {
                    objOperationDocument.PrimaryObjectBaseTypeID = this.CorrectionOrder.TypeID;
                    objOperationDocument.PrimaryObjectID = this.CorrectionOrder.ID;
                }
                if (this.IsStornoEnabled)
                {
                    objOperationDocument.SecondaryObjectBaseTypeID = this.Storno.TypeID;
                    objOperationDocument.SecondaryObjectID = this.Storno.ID;
                }

                // убираем ошибки, чтобы не было ошибки на дублирование
                this.m_provider.ErrorCollection.Clear();


                objOperationDocument.Save(this.m_provider);

                // operID is filled either from SEID or from the new document. The .Value calls
                // below assume one of the two is set.
                operID = objOperationDocument.ID;
            }

            // привязываем к операционному документу бухгалтерский
            // и создаем счетные проводки
            decimal seqNum = 1;

            if (this.IsCorrectionEnabled)
            {
                makeUchDocAdapter.SEID = operID.Value;
                makeUchDocAdapter.DFLG = this.m_sDocumentFlag;
                makeUchDocAdapter.DCID = this.CorrectionOrder.ID;
                makeUchDocAdapter.DNUM = seqNum;
                makeUchDocAdapter.FHTP = this.m_nCorrFHTP;

                // The sequence number is incremented before FDID is chosen, so the storno branch
                // can tell from seqNum whether a correcting document came before it.
                seqNum = seqNum + 1;
                makeUchDocAdapter.FDID = this.m_nUchDocID1;

                makeUchDocAdapter.Execute();
            }

            if (this.IsStornoEnabled)
            {
                makeUchDocAdapter.SEID = operID.Value;
                makeUchDocAdapter.DFLG = this.m_sDocumentFlag;
                makeUchDocAdapter.DCID = this.Storno.ID;
                makeUchDocAdapter.DNUM = seqNum;
                makeUchDocAdapter.FHTP = this.m_nStornoFHTP;

                seqNum = seqNum + 1;
                // seqNum has already been incremented here, so it is 2 only when no correcting
                // document was made; the storno entry then uses the first accounting document ID,
                // otherwise the second.
                makeUchDocAdapter.FDID = (seqNum == 2) ? this.m_nUchDocID1 : this.m_nUchDocID2;

                makeUchDocAdapter.Execute();

            }
        }

        /// <summary>
        /// Метод получения счета по его номеру
        /// </summary>
        /// <param name="p_AccountNumber">Введенный номер счета</param>
        /// <returns>Найденный открытый счет или null</returns>
        private RAccount GetAccountByNumber(string p_AccountNumber)
        {
            RAccount accCorrectDebit = null;
            // The account ID is looked up twice with identical arguments, once to test for null
            // and once to load.
            if (RAccount.GetAccountIDByName
                (p_AccountNumber, (QUARATOR.Business.Financial.AccountState)AccountState.Opened) != null)
            {
                accCorrectDebit = RBusinessObjectFactory.Current.GetObject(RAccount.GetAccountIDByName
                    (p_AccountNumber, (QUARATOR.Business.Financial.AccountState)AccountState.Opened), typeof(RAccount)) as RAccount;
                accCorrectDebit.Load();
            }
            return accCorrectDebit;
        }

        /// <summary>
        /// Выполнить типовую операцию по коду
        /// </summary>
        private void ExecuteTypicalOperation(TypicalOperationSystemName operationCode, RNamedNullableValueListBase operationParameters,
            Action<IActivity> handlerTerminate)
        {
            RNamedNullableValueListBase paramList;

            ITypicalOperation tyOpDebit = RTypicalOperation.GetOperation(operationCode);

            if (tyOpDebit != null)
            {
                // An empty or null parameter list is replaced by a new empty list before the
                // operation is started.
                if (operationParameters != null && operationParameters.Count > 0)
                    paramList = operationParameters;
                else
                    paramList = new RNamedNullableValueList();

                IOperationEngineActivity opDebit = ServiceLocator.Instance.Resolve<IOperationEngineActivity>();
                // The handler runs when the selection operation terminates. The form is updated
                // only from that handler.
                opDebit.Terminated += new TerminateEventHandler(handlerTerminate);
                opDebit.Start(tyOpDebit, paramList);
            }
        }

        /// <summary>
        /// Выборка счета  по дебиту
        /// </summary>
        private void selectDebit()
        {
            RNamedNullableValueListBase paramList = new RNamedNullableValueList();
            RNamedNullableValue param = new RNamedNullableValue("SelectObject", new BoolWrapper(true));
            paramList.Add(param);

            // The account selector is prefiltered by the first five characters of the current
            // number, or by the first three when it is shorter. Under three characters no filter
            // is applied.
            if (this.DebitAccountNumber.Length >= 5)
            {
                param = new RNamedNullableValue("AccountBalance",
                    new StringWrapper(this.DebitAccountNumber.Substring(0, 5)));
                paramList.Add(param);
            }
            else if (this.DebitAccountNumber.Length >= 3)
            {
                param = new RNamedNullableValue("AccountBalance",
                    new StringWrapper(this.DebitAccountNumber.Substring(0, 3)));
                paramList.Add(param);
            }

            // N67_FILTER is the typical operation used for account selection here, and the same one
            // is used for credit.
            ExecuteTypicalOperation(TypicalOperationSystemName.N67_FILTER, paramList,
                selectDebit_Terminated);
        }

        /// <summary>
        /// Обработчик события - выбор счета по дебиту завершен
        /// </summary>
        private void selectDebit_Terminated(IActivity sender)
        {
            if (sender.Result.Status == ActivityResultStatus.Done)
            {
                (((IBankOperationResult)sender.Result.ResultObject).Value).ToString();
                try
                {
                    // A result that cannot be converted, or any exception while loading, is
                    // swallowed, leaving the form unchanged.
                    decimal accountID = Convert.ToDecimal(((IBankOperationResult)sender.Result.ResultObject).Value);
                    if (accountID > 0)
                    {
                        // заполняем данные в форме
                        RAccount acc = RBusinessObjectFactory.Current.GetObject(accountID, typeof(RAccount)) as RAccount;
                        acc.Load();
                        objCorrectionMemOrder.Debit = acc;
                        objCorrectionMemOrder.DebitAccountName = acc.Comment;
                        // The debit sum takes the selected account's currency before the amount is
                        // reassigned, so recalculation uses the new currency.
                        objCorrectionMemOrder.DebitSum.Currency = acc.Currency;
                        DebitName = DebitName;
                        // Reassigning the amount reruns validation and the national and
                        // cross-currency recalculation with the new currency.
                        DebitAmount = DebitAmount;

                        // The selector may return a closed account, so its state is checked here,
                        // unlike in the number lookup.
                        if (acc.ApplicationState == AccountState.Opened)
                        {
                            m_bIsCorrectDebit = true;
                        }
                        else
                        {
                            m_bIsCorrectDebit = false;
                        }

                        // проверяем дебетовый счет
                        this.checkDebitAccountNumber();

                        // обновляем окно
                        this.RaisePropertyChanged(() => this.DebitName);
                        this.RaisePropertyChanged(() => this.DebitAccountNumber);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Выборка счета  по кредиту
        /// </summary>
        private void selectCredit()
        {
            RNamedNullableValueListBase paramList = new RNamedNullableValueList();
            RNamedNullableValue param = new RNamedNullableValue("SelectObject", new BoolWrapper(true));
            paramList.Add(param);

            if (this.CreditAccountNumber.Length >= 5)
            {
                param = new RNamedNullableValue("AccountBalance",
                    new StringWrapper(this.CreditAccountNumber.Substring(0, 5)));
                paramList.Add(param);
            }
            else if (this.CreditAccountNumber.Length >= 3)
            {
                param = new RNamedNullableValue("AccountBalance",
                    new StringWrapper(this.CreditAccountNumber.Substring(0, 3)));
                paramList.Add(param);
            }

            ExecuteTypicalOperation(TypicalOperationSystemName.N67_FILTER, paramList,
                selectCredit_Terminated);
        }

        /// <summary>
        /// Обработчик события - выбор счета по кредиту завершен
        /// </summary>
        private void selectCredit_Terminated(IActivity sender)
        {
            if (sender.Result.Status == ActivityResultStatus.Done)
            {
                (((IBankOperationResult)sender.Result.ResultObject).Value).ToString();
                try
                {
                    decimal accountID = Convert.ToDecimal(((IBankOperationResult)sender.Result.ResultObject).Value);
                    if (accountID > 0)
                    {
                        // заполняем данные в форме
                        RAccount acc = RBusinessObjectFactory.Current.GetObject(accountID, typeof(RAccount)) as RAccount;
                        acc.Load();
                        objCorrectionMemOrder.Credit = acc;
                        objCorrectionMemOrder.CreditAccountName = acc.Comment;
                        // The credit sum currency follows the selected account before CreditAmount
                        // recalculates the debit side from it.
                        objCorrectionMemOrder.CreditSum.Currency = acc.Currency;
                        CreditAmount = CreditAmount;
                        CreditName = CreditName;

                        if (acc.ApplicationState == AccountState.Opened)
                        {
                            m_bIsCorrectCredit = true;
                        }
                        else
                        {
                            m_bIsCorrectCredit = false;
                        }
                        // проверяем кредитовый счет
                        this.checkCreditAccountNumber();

                        // обновляем окно
                        this.RaisePropertyChanged(() => this.CreditName);
                        this.RaisePropertyChanged(() => this.CreditAccountNumber);
                    }
                }
                catch
                {
                }
            }
        }
        #endregion
    }
}
