/*
 * Drives a WPF form that creates, edits or shows a payment request document tied to the current
 * bank operation. The constructor either builds a new request with defaults and a template-made
 * number or loads an existing one. Every bound setter then writes straight into that document,
 * reruns its field check and raises a change notice. Entering an account number looks the account
 * up, fills bank and party fields, and sets the debit or credit correctness flags that saving
 * reads later. Saving validates, checks currencies, then writes an operation document and the
 * request in one transaction. Printing hands parameters to a typical-operation engine.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Unity.Core;
using QUARATOR.Collection;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Core;
using QUARATOR.Business.OSI;
using QUARATOR.Business.OSI.Basic;
using QUARATOR.Business.OSI.Structure;
using QUARATOR.Business.OSI.Place;
using QUARATOR.Business.OSI.Tools;
using QUARATOR.ViewModel.Core;
using QUARATOR.XamlControls;
using QUARATOR.Controls;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Money;
using QUARATOR.Business.Financial;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Security;
using QUARATOR.Business.Payment;
using QUARATOR.Business.Claim;
using QUARATOR.Business.Card;
using QUARATOR.Business.Agree.LegalAgree;
using QUARATOR.Business.Legal;
using QUARATOR.BusinessFactory;
using QUARATOR.Data.Core;
using QUARATOR.DataProvider.MsSql;
using QUARATOR.BankOperation;
using QUARATOR.Payment.DALDAVEL.Applications.Activities;


namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Класс PayRequestViewModel представляет собой модель представления
    /// для работы с формой создания документа для операции по расчетам с клиентом - создание документа на перевод денег
    /// </summary>
    public class PayRequestViewModel : RBaseEditablePhaseViewModel
    {
        #region Fields

        /// <summary>
        /// Объект - провайдер взаимодействия с СУБД
        /// </summary>
        IRSaveProvider m_provider;
        /// <summary>
        /// Документ
        /// </summary>
        RPayRequest objCurrentItem;
        /// <summary>
        /// Режим работы
        /// </summary>
        WorkModeType m_WorkMode;

        /// <summary>
        /// Свободны ли поля ДЕБЕТА для редактирования
        /// </summary>
        bool m_IsCorrectDebit;
        /// <summary>
        /// Свободны ли поля КРЕДИТА для редактирования
        /// </summary>
        bool m_IsCorrectCredit;

        /// <summary>
        /// ID счета дебета
        /// </summary>
        decimal? m_DebitAccountId;
        /// <summary>
        /// ID счета кредита
        /// </summary>
        decimal? m_CreditAccountId;

        /// <summary>
        ///Условие платежного требования 
        /// </summary>
        RStandardCollection objPayConditions;

        /// <summary>
        /// Нажата кнопка ОК
        /// </summary>
        bool m_bOkPressed;

        #endregion

        #region Contructor

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="activity">Активность</param>
        public PayRequestViewModel(IActivity activity)
            : base(activity)
        {
            // The activity given to the base constructor must be a PayRequestActivity; for any
            // other activity type the cast throws InvalidCastException before any field is set.
            PayRequestActivity activ = (PayRequestActivity)Activity;
            // One provider is taken from the pool here and kept for the life of the view model;
            // saveForm runs its whole transaction on it.
            m_provider = REnvironment.Current.SaveProviderPool.GetProvider();
            m_WorkMode = activ.WorkMode;
            decimal type;
            // A new document is built when the mode is New or when the activity carries no
            // document ID, so Edit or View mode also takes this branch if OperationDocumentID is
            // null.
            if (m_WorkMode == WorkModeType.New || activ.OperationDocumentID == null)
            {
                type = ScriptState.BankOperation.TypicalOperationDocumentID ?? 0;
                // A missing or zero typical document ID falls back to 128; any other value is
                // kept. For example null becomes 0 and then 128, while 130 stays 130.
                type = (type == 0) ? 128 : type;
                // Only the outgoing request type gets an RPayRequestOut; every other type ID, the
                // fallback included, is created as a plain payment request, though the Type
                // assigned below still comes from the value held in type.
                if (type == (decimal)Core.RObjectStandardTypes.PaymentRequestOut)
                {
                    objCurrentItem = RBusinessObjectFactory.Current.CreateObject(RPayRequestOut.TypeIDConst) as RPayRequest;
                }
                else
                {
                    objCurrentItem = RBusinessObjectFactory.Current.CreateObject(RObjectStandardTypes.PaymentRequest) as RPayRequest;
                }
                // Defaults for a fresh request: marked new, stamped with the current local time,
                // input direction, quick transfer and order 5; none of Direction, TransferType or
                // Order is exposed as a property of this view model.
                objCurrentItem.New = true;//флаг новый
                objCurrentItem.CreateDate = DateTime.Now;//Дата создания документа
                objCurrentItem.Direction = RemittanceDirection.Input;//Направление для платежного требования
                objCurrentItem.TransferType = PaymentType.Quickly;
                objCurrentItem.Order = 5;
                //Описание по документу
                objCurrentItem.Type = RBusinessObjectFactory.Current.GetObject(type, typeof(RTypicalOperationDocument)) as RTypicalOperationDocument;
                // The number is produced by the type's number template from the creation date with
                // an empty substitution dictionary, so it depends only on the template and that
                // date; CreateDate must already be set, which is why it is assigned above.
                objCurrentItem.Number = objCurrentItem.Type.NumberTemplate.Interpret(
                        objCurrentItem.CreateDate, new Dictionary<string, string>()).Value;
                objCurrentItem.Department = REnvironment.Current.Department;
                objCurrentItem.Creator = REnvironment.Current.User;
                // New documents are titled from the type name alone, since no ID exists yet; saved
                // ones get the ID appended in the other branch.
                Title = "Новый документ: " + objCurrentItem.Type.Name;

                // The same local variable is reused for the client account ID; null or zero skips
                // prefilling, so both account number fields stay as the new object left them.
                type = activ.ClientAccountID ?? 0;
                if (type > 0)
                {
                    RAccount ResultAccount = RBusinessObjectFactory.Current.GetObject(type,
                        typeof(RAccount)) as RAccount;
                    // For an outgoing request the client account belongs to the recipient,
                    // otherwise to the payer; assigning through the property setter runs the full
                    // lookup that fills bank, name and INN fields.
                    if (objCurrentItem.TypeID == RPayRequestOut.TypeIDConst)
                    {
                        this.CreditAccountNumber = ResultAccount.Name;
                    }
                    else
                    {
                        this.DebitAccountNumber = ResultAccount.Name;
                    }
                }
                // вызывается обновление на окне (обновляются банки и название ВОДа, так как сменился сам объект)
                DebitAccountNumber = DebitAccountNumber;
                // Each self-assignment here and around it runs its setter, so the field check adds
                // or removes its error and a change notice is raised. The debit account number is
                // reassigned first, so an account found by lookup has already filled bank, name
                // and INN before those fields are checked.
                DebitINN = DebitINN;
                DebitName = DebitName;
                DebitBankBIC = DebitBankBIC;
                DebitCorAccount = DebitCorAccount;
                DebitBankName = DebitBankName;
                // CreditAccountNumber is reassigned before the credit details for the same reason;
                // its lookup can overwrite the credit bank fields and the recipient name and INN
                // that are checked next.
                CreditAccountNumber = CreditAccountNumber;
                CreditINN = CreditINN;
                CreditName = CreditName;
                CreditBankBIC = CreditBankBIC;
                CreditCorAccount = CreditCorAccount;
                CreditBankName = CreditBankName;
                // Unless AdditionalInfo already names a condition from the list, the getter
                // returns null and the setter's check records a missing-condition error.
                CurrentPayCondition = CurrentPayCondition;
                // Date's setter stores GetValueOrDefault, so a null date is written back as
                // DateTime.MinValue at this point.
                Date = Date;
                Number = Number;
                // A new document normally has no amount yet, so checkSumma records its error here
                // and the user sees it at once.
                Summa = Summa;
                Description = Description;
            }
            else
            {
                // мы уже создали документ на первом шаге, сохраним его в локальную переменную
                objCurrentItem = RBusinessObjectFactory.Current.GetObject(activ.OperationDocumentID,
                    typeof(RPayRequest)) as RPayRequest;
                // The object fetched by ID is filled with Load before Title reads its Type and ID.
                objCurrentItem.Load();
                Title = objCurrentItem.Type.Name + " (" + objCurrentItem.ID.ToString() + ")";
                // For an existing document the debit side is treated as correct without a lookup
                // and its ID is set to 0, so updatePayerByAccount does nothing until the debit
                // account is entered again. m_IsCorrectCredit is not set here and keeps its
                // default of false until checkCreditAccount runs.
                m_IsCorrectDebit = true;
                m_DebitAccountId = 0;
            }

            // These resets run for new and existing documents alike, after the setters above.
            m_bOkPressed = false;
            ((ICollection<IError>)ErrorCollection).Clear();
        }
        #endregion
        #region Не связанные со свойствами объекта

        /// <summary>
        /// доступны ли поля для редактирования
        /// </summary>
        public bool IsEditableMode
        {
            get
            {
                // Only View mode makes the form read-only; New and any other work mode count as
                // editable. The account checks read this to skip database lookups while viewing.
                return m_WorkMode != WorkModeType.View;
            }
        }

        #endregion Не связанные со свойствами объекта

        #region Body

        #region StringDebit*
        /// <summary>
        /// БИК банка плательщика
        /// </summary>
        public string DebitBankBIC
        {
            get
            {
                return CurrentItem.Payer.Bank.BIK;
            }
            set
            {
                // The new BIC is stored and length-checked before the lookup, so an unknown or
                // short BIC still keeps its value and any length error.
                CurrentItem.Payer.Bank.BIK = value;
                checkDebitBankBIC();
                // When a bank with this BIC is found, its correspondent account and name replace
                // whatever was there, each through its own setter so they are trimmed and checked;
                // when none is found those two fields keep their old values. The BIC property
                // raises no notice of its own; only CurrentItem is announced, and only on a match.
                IBank objBankDebit = RBank.GetBankByBIK(value);
                if (objBankDebit != null)
                {
                    objBankDebit.Load();
                    DebitCorAccount = objBankDebit.LoroAccount;
                    DebitBankName = objBankDebit.Name;
                    RaisePropertyChanged(() => CurrentItem);
                }
            }
        }
        #endregion
        #region StringCredit*
        /// <summary>
        /// БИК банка получателя
        /// </summary>
        public string CreditBankBIC
        {
            get
            {
                return CurrentItem.Recipient.Bank.BIK;
            }
            set
            {
                // Same flow as the payer BIC: store, check length, then fill correspondent account
                // and bank name from a bank found by this BIC, leaving them untouched when no bank
                // matches.
                CurrentItem.Recipient.Bank.BIK = value;
                checkCreditBankBIC();
                //автоматическое заполнение корсчета банка в зависимости от банка получателя
                IBank objBankCredit = RBank.GetBankByBIK(value);
                if (objBankCredit != null)
                {
                    objBankCredit.Load();
                    CreditCorAccount = objBankCredit.LoroAccount;
                    CreditBankName = objBankCredit.Name;
                    RaisePropertyChanged(() => CurrentItem);
                }
            }
        }
        #endregion
        #region PayCondition
        /// <summary>
        ///  Коллекция условий платежа
        /// </summary>
        public RStandardCollection PayCondition
        {
            get
            {
                // The list is fetched once on first read and kept in objPayConditions, so the
                // removal below runs only once and later reads reuse the same trimmed list.
                // FirstOrDefault yields null when no item has ID 1, and that null is what Remove
                // receives.
                if (objPayConditions == null)
                {
                    objPayConditions = RStandardCollectionPull.GetStandardCollection(
                        RStandardCollectionTypes.PayConditionForAccept);
                    //Удаление не рабочих условий
                    objPayConditions.Remove(objPayConditions.FirstOrDefault(cur => cur.ID == 1));
                }
                return objPayConditions;
            }
        }

        /// <summary>
        /// Выбранное условие платежного требования
        /// </summary>
        public IStandardCollectionItem CurrentPayCondition
        {
            get
            {
                if (CurrentItem == null)
                {
                    return null;
                }
                // Conditions are matched by comparing each item's ID printed as text with the
                // string in AdditionalInfo; for example an item with ID 3 matches only when
                // AdditionalInfo is exactly "3". No match, or no document, gives null.
                return PayCondition.FirstOrDefault(p => p.ID.ToString() == CurrentItem.AdditionalInfo);
            }
            set
            {
                // A null choice leaves AdditionalInfo as it was, yet the check still runs; it
                // reads back the earlier stored condition, so an error appears only if none was
                // stored before. No change notice is raised for this property.
                if (CurrentItem != null && value != null)
                {
                    CurrentItem.AdditionalInfo = value.ID.ToString();
                }
                checkCurrentPayCondition();
            }
        }
        #endregion
        #region DebitAccount
        /// <summary>
        ///  Номер счета для отображения в поле 
        /// </summary>
        public string DebitAccountColor
        {
            get
            {
                // Colour follows m_IsCorrectDebit: red while the last debit lookup failed or
                // rejected the account, black otherwise. It is computed on every read, and the
                // DebitAccountNumber setter raises its change notice.
                if (!m_IsCorrectDebit)
                {
                    return "Red";
                }
                return "Black";
            }
        }
        /// <summary>
        /// Payer account number; the setter writes it both to the payer party and to the document's
        /// own DebitAccountNumber so the two stay equal, and every assignment starts the account
        /// lookup.
        /// </summary>
        public string DebitAccountNumber
        {
            get
            {
                return CurrentItem.Payer.Acc;
            }
            set
            {
                CurrentItem.Payer.Acc = value;
                CurrentItem.DebitAccountNumber = value;
                // The check runs before the notices so DebitAccountColor reports the flag produced
                // by this value's lookup, not by the previous one.
                CheckDebitAccount();
                RaisePropertyChanged(() => DebitAccountNumber);
                RaisePropertyChanged(() => DebitAccountColor);
            }
        }
        #endregion
        #region date
        /// <summary>
        /// Дата документа
        /// </summary>
        public DateTime? Date
        {
            get
            {
                return CurrentItem.Date;
            }
            set
            {
                // GetValueOrDefault turns a cleared date into DateTime.MinValue before it is
                // stored; checkDate then decides on the value read back through the getter.
                CurrentItem.Date = value.GetValueOrDefault();
                checkDate();
                RaisePropertyChanged(() => Date);
            }
        }
        #endregion
        #region Number
        /// <summary>
        /// Номер документа
        /// </summary>
        public string Number
        {
            get
            {
                return CurrentItem.Number;
            }
            set
            {
                // Trimming means input of only spaces is stored as an empty string and fails
                // checkNumber; for example "  " becomes "" and adds the Number error. Null is
                // stored unchanged.
                CurrentItem.Number = (value == null) ? value : value.Trim();
                checkNumber();
                RaisePropertyChanged(() => Number);
            }
        }
        #endregion
        #region Description
        /// <summary>
        /// Описание документа
        /// </summary>
        public string Description
        {
            get
            {
                return CurrentItem.Description;
            }
            set
            {
                CurrentItem.Description = (value == null) ? value : value.Trim();
                checkDescription();
                RaisePropertyChanged(() => Description);
            }
        }
        #endregion

        #region DebitName
        /// <summary>
        /// Название плательщика
        /// </summary>
        public string DebitName
        {
            get
            {
                return CurrentItem.Payer.Denomination;
            }
            set
            {
                // Trimmed like the other text fields; updatePayerByAccount also writes here, so a
                // typed payer name is replaced whenever the account owner resolves to a legal
                // person.
                CurrentItem.Payer.Denomination = (value == null) ? value : value.Trim();
                checkDebitName();
                RaisePropertyChanged(() => DebitName);
            }
        }
        #endregion
        #region CreditName
        /// <summary>
        /// Название получателя
        /// </summary>
        public string CreditName
        {
            get
            {
                return CurrentItem.Recipient.Denomination;
            }
            set
            {
                CurrentItem.Recipient.Denomination = (value == null) ? value : value.Trim();
                checkCreditName();
                RaisePropertyChanged(() => CreditName);
            }
        }
        #endregion

        #region DebitINN
        /// <summary>
        /// ИНН плательщика
        /// </summary>
        public string DebitINN
        {
            get
            {
                return CurrentItem.Payer.INN;
            }
            set
            {
                // Stored trimmed, then checked only for length, so surrounding spaces never push a
                // valid INN out of the allowed 10 or 12 characters.
                CurrentItem.Payer.INN = (value == null) ? value : value.Trim();
                checkDebitINN();
                RaisePropertyChanged(() => DebitINN);
            }
        }
        #endregion
        #region CreditINN
        /// <summary>
        /// ИНН ПОЛУЧАТЕЛЯ
        /// </summary>
        public string CreditINN
        {
            get
            {
                return CurrentItem.Recipient.INN;
            }
            set
            {
                CurrentItem.Recipient.INN = (value == null) ? value : value.Trim();
                checkCreditINN();
                RaisePropertyChanged(() => CreditINN);
            }
        }
        #endregion

        #region Summa
        /// <summary>
        /// Сумма документа
        /// </summary>
        public decimal? Summa
        {
            get
            {
                return CurrentItem.Sum.Amount;
            }
            set
            {
                // The amount is stored without rounding or sign change; checkSumma then rejects
                // null, zero and negatives, for example 0 or -5 add the Summa error while 100.50
                // clears it.
                CurrentItem.Sum.Amount = value;
                checkSumma();
                RaisePropertyChanged(() => Summa);
            }
        }
        #endregion

        #region CreditAccount
        /// <summary>
        /// Счет получателя
        /// </summary>
        public string CreditAccountNumber
        {
            get
            {
                return CurrentItem.Recipient.Acc;
            }
            set
            {
                // Mirrors DebitAccountNumber for the recipient side, but raises no colour notice,
                // as there is no credit colour property.
                CurrentItem.Recipient.Acc = value;
                CurrentItem.CreditAccountNumber = value;
                checkCreditAccount();
                RaisePropertyChanged(() => CreditAccountNumber);
            }
        }
        #endregion
        #region DebitCorAccount*
        /// <summary>
        /// Корсчет банка плательщика
        /// </summary>
        public string DebitCorAccount
        {
            get
            {
                return CurrentItem.Payer.Bank.LoroAccount;
            }
            set
            {
                // Trimmed before storing; a later bank lookup by BIC can overwrite this with the
                // found bank's own correspondent account.
                CurrentItem.Payer.Bank.LoroAccount = (value == null) ? value : value.Trim();
                checkDebitCorAccount();
                RaisePropertyChanged(() => DebitCorAccount);
            }
        }
        #endregion
        #region CreditCoreAccount*
        /// <summary>
        /// Корсчет банка получателя
        /// </summary>
        public string CreditCorAccount
        {
            get
            {
                return CurrentItem.Recipient.Bank.LoroAccount;
            }
            set
            {
                CurrentItem.Recipient.Bank.LoroAccount = (value == null) ? value : value.Trim();
                checkCreditCorAccount();
                RaisePropertyChanged(() => CreditCorAccount);
            }
        }
        #endregion
        #region DebitBankName*
        /// <summary>
        /// название банка плательщика
        /// </summary>
        public string DebitBankName
        {
            get
            {
                return CurrentItem.Payer.Bank.Name;
            }
            set
            {
                CurrentItem.Payer.Bank.Name = (value == null) ? value : value.Trim();
                checkDebitBankName();
                RaisePropertyChanged(() => DebitBankName);
            }
        }
        #endregion
        #region CreditBankName*
        /// <summary>
        /// название банка получателя
        /// </summary>
        public string CreditBankName
        {
            get
            {
                return CurrentItem.Recipient.Bank.Name;
            }
            set
            {
                CurrentItem.Recipient.Bank.Name = (value == null) ? value : value.Trim();
                checkCreditBankName();
                RaisePropertyChanged(() => CreditBankName);
            }
        }
        #endregion

        #endregion

        #region interface
        /// <summary>
        /// Документ
        /// </summary>
        public RPayRequest CurrentItem
        {
            get
            {
                // The single document instance, assigned only in the constructor; all bound
                // properties read and write through it.
                return objCurrentItem;
            }
        }

        /// <summary>
        /// Закрыть форму
        /// </summary>
        public ICommand СloseFormCommand
        {
            get
            {
                // Each read of these command properties builds a new command object that simply
                // forwards to the matching private method.
                return new RDelegateCommand(() => closeForm());
            }
        }

        /// <summary>
        /// Cохранить данные
        /// </summary>
        public ICommand SaveFormCommand
        {
            get
            {
                return new RDelegateCommand(() => saveForm());
            }
        }

        /// <summary>
        /// Печать документа
        /// </summary>
        public ICommand PrintCommand
        {
            get
            {
                // PrintIsEnabled serves as the can-execute test, so printing is offered only for a
                // document whose ID is above zero.
                return new RDelegateCommand(PrintDoc, PrintIsEnabled);
            }
        }

        /// <summary>
        /// Доступна ли команда печати
        /// </summary>
        /// <returns>Возвращает True, если кнопка Печать доступны, False - если нет</returns>
        public bool PrintIsEnabled()
        {
            // Returns true only for an ID above zero; on the new-document path saveForm is where
            // the request receives its ID, copied from the saved operation document.
            if (CurrentItem.ID > 0)
            {
                return true;
            }
            return false;
        }//PrintIsEnabled()

        /// <summary>
        /// Предпросмотр
        /// </summary>
        public ICommand PreviewPrintCommand
        {
            get
            {
                // Preview uses the same printing path with report directory Screen instead of
                // Print and has no can-execute test, so it is offered even before saving.
                return new RDelegateCommand(() => PrintDoc("Screen"));
            }
        }
        #endregion

        #region functions
        /// <summary>
        /// Сохранить данные о документе
        /// </summary>
        void saveForm()
        {
            // View mode never saves; the command returns without closing the form or touching the
            // database.
            if (m_WorkMode == WorkModeType.View)
            {
                return;
            }
            // OnValidate comes from the base class; only the errors it leaves in
            // GetTemporaryErrors decide whether saving stops here, and they are shown before
            // returning.
            OnValidate();
            IErrorCollection errorCollection = GetTemporaryErrors;
            if (errorCollection.Count > 0)
            {
                ShowErrors(GetTemporaryErrors);
                return;
            }

            // Account correctness is tested after field validation and before the transaction
            // opens, so a rejected account shows its own message box and nothing is written.
            if (!IsCorrectAccounts())
            {
                return;
            }

            try
            {
                // Everything below runs in one transaction on the shared provider, tied to the
                // script state; either the operation document and the request are both saved, or
                // the rollback in the catch blocks discards them.
                m_provider.BeginTransaction(ScriptState);
                if (m_WorkMode == WorkModeType.New)
                {
                    //удаляем операции с операционки
                    foreach (ROperationDocument objOperationDocument in
                        this.ScriptState.BankOperation.OperationDocuments)
                    {
                        // In New mode every operation document already attached to the bank
                        // operation is deleted first, so the operation ends up holding only the
                        // one created next.
                        objOperationDocument.Delete(m_provider);
                    }//foreach

                    //создаем новый объект ROperationDocument
                    IBankOperation objParent = this.ScriptState.BankOperation;
                    //создаем ROperationDocument
                    ROperationDocument objNewOperationDocument
                        = new ROperationDocument(objParent);
                    // The new operation document is marked new before saving, matching the flag
                    // set on the request itself in the constructor.
                    objNewOperationDocument.New = true;
                    // Only a plain payment request gets primary and secondary objects filled from
                    // the payer account; an outgoing request saves the operation document without
                    // them. The account is found by payer account number in the
                    // OpenedClosedBalanced state, and its owner, owner department, ID and type
                    // become the links.
                    if (this.CurrentItem.TypeID == (long)RObjectStandardTypes.PaymentRequest)
                    { // вывод со счета
                        objNewOperationDocument.PrimaryObjectBaseTypeID = (long)RObjectStandardTypes.Account;
                        RAccount objAccount = RBusinessObjectFactory.Current.GetObject(
                        RAccount.GetAccountIDByName(this.CurrentItem.Payer.Acc, AccountState.OpenedClosedBalanced),
                        typeof(RAccount)) as RAccount;
                        objNewOperationDocument.PrimaryObjectID = objAccount.Owner.ID;
                        objNewOperationDocument.TypicalOperationDocumentID = this.CurrentItem.Type.ID;
                        objNewOperationDocument.PrimaryObjectDivisionID = objAccount.OwnerDepartment.ID;
                        objNewOperationDocument.SecondaryObjectID = objAccount.ID;
                        objNewOperationDocument.SecondaryObjectBaseTypeID = objAccount.TypeID;
                    }
                    // After this save the request takes the operation document's ID, so both share
                    // one ID and PrintIsEnabled becomes true.
                    objNewOperationDocument.Save(m_provider);
                    // устанавливаем ID
                    this.CurrentItem.ID = objNewOperationDocument.ID;
                }
                // In Edit mode the request is saved directly under its existing ID and no
                // operation document is touched.
                this.CurrentItem.Save(m_provider);

                m_provider.Commit();
                // The flag is set before closing so OnCloseCommand does not add USER_CANCEL for a
                // completed save.
                m_bOkPressed = true;
                CloseCommand.Execute(null);
            }
            catch (RGeneralException error)
            {
                // Both catch blocks roll back and show the message; the form stays open and
                // m_bOkPressed stays false, so the user can correct the data and save again.
                m_provider.Rollback();
                MessageBox.Show(error.Message, "Ошибка сохранения",
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception error)
            {
                m_provider.Rollback();
                MessageBox.Show(error.Message, "Ошибка сохранения",
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }//saveForm()

        /// <summary>
        /// Задать счет дебета и на его основе начать вычислять поля для плательщика
        /// </summary>
        void CheckDebitAccount()
        {
            // Проверка длины
            if (DebitAccountNumber.Length != 20)
            {
                // The account number must be exactly 20 characters; this error is recorded even in
                // View mode, since the length test comes before the mode test.
                this.AddError("DebitAccountNumber", "Некорректная длина счета плательщика");
            }
            else
            {
                this.RemoveError("DebitAccountNumber");
            }

            // если про форма только для просмотра объекта
            if (!this.IsEditableMode)
            {
                // In View mode no database lookup is made and the account is simply treated as
                // correct, so the colour stays black.
                m_IsCorrectDebit = true;
                return;
            }
            // Установка ID нового активного счета
            m_DebitAccountId = RAccount.GetAccountIDByName(this.CurrentItem.Payer.Acc, AccountState.OpenedClosedBalanced);
            // A null or non-positive ID means no usable account; the lifted comparison null > 0 is
            // false, so null also gives false. For example an ID of 0 turns the debit field red.
            m_IsCorrectDebit = m_DebitAccountId > 0 && m_DebitAccountId != null;
            // updatePayerByAccount runs after the flag is set and may lower it again for a
            // technological or non-resident-currency account.
            updatePayerByAccount();
        }//CheckDebitAccount()

        /// <summary>
        /// обновление плательщика
        /// </summary>
        void updatePayerByAccount()
        {
            // обновление плательщика
            if (m_DebitAccountId > 0 && m_DebitAccountId != null)
            {
                // Any exception thrown inside this block is caught below and only marks the debit
                // side incorrect; fields already written before the failure keep their new values.
                try
                {
                    RAccount account = RBusinessObjectFactory.Current.GetObject(
                        m_DebitAccountId, typeof(RAccount)) as RAccount;
                    // The resolved account is attached to the document as its debit account before
                    // any test, and it stays attached even if the flag ends up false.
                    this.CurrentItem.Debit = account;
                    // A technological account is flagged as incorrect here, and the currency
                    // checks further down keep it incorrect for owner types that reach them.
                    if (account.IsTechnological)
                    {
                        m_IsCorrectDebit = false;
                    }
                    // Correspondent account and bank name are copied from the settlement bank,
                    // then the BIC setter looks the bank up again by BIC and, on a match,
                    // overwrites those two fields with the found bank's values.
                    DebitCorAccount = account.SettlementBank.LoroAccount;
                    DebitBankName = account.SettlementBank.Name;
                    DebitBankBIC = account.SettlementBank.BIK;

                    // блок заполнения dPayerName, discPayerINN
                    if (account.Owner.TypeID == (long)RObjectStandardTypes.LegalAgree)
                    {
                        // The agreement ID is set from the owner before the agreement is loaded,
                        // so it is filled even when the agreement or its legal owner is missing
                        // and name and INN are left unchanged.
                        this.CurrentItem.Payer.AgreeID = account.Owner.ID;
                        RLegalAgree objLegalAgree = RBusinessObjectFactory.Current.GetObject(
                            account.Owner.ID,
                            typeof(RLegalAgree)) as RLegalAgree;

                        if (objLegalAgree != null && objLegalAgree.Owner != null)
                        {
                            ILegal Legal = objLegalAgree.Owner;
                            DebitName = Legal.JuridicalPersonName;
                            DebitINN = Legal.INN;
                            
                            // Correct only when the account is in the resident currency and is not
                            // technological; this replaces the value from the lookup and from the
                            // technological test above.
                            m_IsCorrectDebit = (account.Currency.ID == RCurrency.ResidentCurrency.ID) && !account.IsTechnological;

                            // ID юр. лица плательщик нужен для контроля на возможность закрытия счета

                            this.CurrentItem.Payer.Agent = Legal;
                           
                            this.RaisePropertyChanged(() => CurrentItem);
                        }
                    }
                    else if (account.Owner.TypeID == (long)RObjectStandardTypes.PhysicalAgree)
                    {
                        this.CurrentItem.Payer.AgreeID = account.Owner.ID;

                        // A physical-person agreement is also loaded as RLegalAgree and handled
                        // like a legal one: its Owner supplies name, INN and agent.
                        RLegalAgree objLegalAgree = RBusinessObjectFactory.Current.GetObject(
                            account.Owner.ID,
                            typeof(RLegalAgree)) as RLegalAgree;

                        if (objLegalAgree != null && objLegalAgree.Owner != null)
                        {
                            ILegal Legal = objLegalAgree.Owner;
                            DebitName = Legal.JuridicalPersonName;
                            DebitINN = Legal.INN;
                            this.CurrentItem.Payer.Agent = Legal;

                            m_IsCorrectDebit = (account.Currency.ID == RCurrency.ResidentCurrency.ID) && !account.IsTechnological;

                            this.RaisePropertyChanged(() => CurrentItem);
                        }
                    }
                    else if (account.Owner.TypeID == (long)RObjectStandardTypes.Department || account.Owner.TypeID == (long)RObjectStandardTypes.Window)
                    { // Отделение
                        this.CurrentItem.Payer.AgreeID = account.Owner.ID;

                        // For department and window owners the legal person comes straight from
                        // the department; if the owner is not an RDepartment the cast gives null
                        // and only AgreeID is set.
                        RDepartment objDepartment = account.Owner as RDepartment;
                        if (objDepartment != null)
                        {
                            ILegal Legal = objDepartment.LegalPerson;
                            DebitName = Legal.JuridicalPersonName;
                            DebitINN = Legal.INN;
                            this.CurrentItem.Payer.Agent = Legal;

                            m_IsCorrectDebit = (account.Currency.ID == RCurrency.ResidentCurrency.ID) && !account.IsTechnological;

                            this.RaisePropertyChanged(() => CurrentItem);
                        }
                    }
                    else if (account.Owner.TypeID == (long)RObjectStandardTypes.Branch || account.Owner.TypeID == (long)RObjectStandardTypes.BranchSection)
                    { // Филиал
                        this.CurrentItem.Payer.AgreeID = account.Owner.ID;
                        RDepartment objDepartment = account.Owner as RDepartment;
                        if (objDepartment != null)
                        {
                            // For branch owners the legal person is taken from the parent
                            // department; a parent of another type or a null parent throws here
                            // and the catch below marks the debit side incorrect.
                            ILegal Legal = ((RDepartment)objDepartment.Parent).LegalPerson;
                            DebitName = Legal.JuridicalPersonName;
                            DebitINN = Legal.INN;
                            this.CurrentItem.Payer.Agent = Legal;
                            m_IsCorrectDebit = (account.Currency.ID == RCurrency.ResidentCurrency.ID) && !account.IsTechnological;

                            this.RaisePropertyChanged(() => CurrentItem);
                        }


                    }
                }
                catch (Exception)
                {
                    // Owner types outside the four branches above leave name, INN and agent
                    // untouched, and the flag keeps whatever the lookup and the technological test
                    // gave it.
                    m_IsCorrectDebit = false;
                }
            }
        }//updatePayerByAccount()

        /// <summary>
        /// обновление получателя
        /// </summary>
        void updateRecipientByAccount()
        {
            // обновление получателя
            if (m_CreditAccountId > 0 && m_CreditAccountId != null)
            {
                try
                {
                    RAccount account = RBusinessObjectFactory.Current.GetObject(
                        m_CreditAccountId, typeof(RAccount)) as RAccount;
                    this.CurrentItem.Credit = account;
                    // A technological account first clears the credit flag, but in the four owner
                    // branches below the flag is then set by the currency test alone, so there the
                    // technological result is replaced.
                    if (account.IsTechnological)
                    {
                        m_IsCorrectCredit = false;
                    }
                    CreditCorAccount = account.SettlementBank.LoroAccount;
                    CreditBankName = account.SettlementBank.Name;
                    CreditBankBIC = account.SettlementBank.BIK;

                    // блок заполнения cmbCreditName, discCreditINN
                    if (account.Owner.TypeID == (long)RObjectStandardTypes.LegalAgree)
                    {
                        this.CurrentItem.Recipient.AgreeID = account.Owner.ID;

                        RLegalAgree objLegalAgree = RBusinessObjectFactory.Current.GetObject(
                                                    account.Owner.ID,
                                                    typeof(RLegalAgree)) as RLegalAgree;

                        if (objLegalAgree != null && objLegalAgree.Owner != null)
                        {
                            ILegal Legal = objLegalAgree.Owner;
                            CreditName = Legal.JuridicalPersonName;
                            CreditINN = Legal.INN;
                            
                            this.CurrentItem.Recipient.Agent = Legal;
                            // Unlike the debit side, only the currency is compared here; the
                            // account being technological plays no part in this value.
                            m_IsCorrectCredit = (account.Currency.ID == RCurrency.ResidentCurrency.ID);

                            this.RaisePropertyChanged(() => CurrentItem);
                        }

                    }
                    else if (account.Owner.TypeID == (long)RObjectStandardTypes.PhysicalAgree)
                    {
                        this.CurrentItem.Recipient.AgreeID = account.Owner.ID;

                        RLegalAgree objLegalAgree = RBusinessObjectFactory.Current.GetObject(
                                                    account.Owner.ID,
                                                    typeof(RLegalAgree)) as RLegalAgree;
                        if (objLegalAgree != null && objLegalAgree.Owner != null)
                        {
                            ILegal Legal = objLegalAgree.Owner;
                            CreditName = Legal.JuridicalPersonName;
                            CreditINN = Legal.INN;
                            this.CurrentItem.Recipient.Agent = Legal;
                            m_IsCorrectCredit = (account.Currency.ID == RCurrency.ResidentCurrency.ID);

                            this.RaisePropertyChanged(() => CurrentItem);
                        }
                    }
                    else if (account.Owner.TypeID == (long)RObjectStandardTypes.Department || account.Owner.TypeID == (long)RObjectStandardTypes.Window)
                    { // Отделение
                        this.CurrentItem.Recipient.AgreeID = account.Owner.ID;

                        RDepartment objDepartment = account.Owner as RDepartment;
                        if (objDepartment != null)
                        {
                            ILegal Legal = objDepartment.LegalPerson;
                            CreditName = Legal.JuridicalPersonName;
                            CreditINN = Legal.INN;
                            this.CurrentItem.Recipient.Agent = Legal;
                            m_IsCorrectCredit = (account.Currency.ID == RCurrency.ResidentCurrency.ID);

                            this.RaisePropertyChanged(() => CurrentItem);
                        }


                    }
                    else if (account.Owner.TypeID == (long)RObjectStandardTypes.Branch || account.Owner.TypeID == (long)RObjectStandardTypes.BranchSection)
                    { // Филиал
                        this.CurrentItem.Recipient.AgreeID = account.Owner.ID;
                        RDepartment objDepartment = account.Owner as RDepartment;
                        if (objDepartment != null)
                        {
                            ILegal Legal = ((RDepartment)objDepartment.Parent).LegalPerson;
                            CreditName = Legal.JuridicalPersonName;
                            CreditINN = Legal.INN;
                            this.CurrentItem.Recipient.Agent = Legal;
                            m_IsCorrectCredit = (account.Currency.ID == RCurrency.ResidentCurrency.ID);

                            this.RaisePropertyChanged(() => CurrentItem);
                        }
                    }
                }
                catch (Exception)
                {
                    m_IsCorrectCredit = false;
                }
            }
            // Runs whether or not a lookup happened: when no account was found or it was rejected,
            // the recipient's agreement link is reset to 0. The debit side has no such reset.
            if (m_IsCorrectCredit == false)
            {
                this.CurrentItem.Recipient.AgreeID = 0;
            }
        }//updateRecipientByAccount()

        #region Checking
        /// <summary>
        /// проверки полей документа
        /// </summary>
        void checkDate()
        {
            // Each check below adds an error keyed by its property name when its rule fails and
            // removes that key when it passes, so rerunning a check after a correction clears the
            // old message.
            if (Date == null)
            {
                this.AddError("Date", "Не заполнена дата документа");
            }
            else
            {
                this.RemoveError("Date");
            }
        }//checkDate()
        void checkNumber()
        {
            // Text checks read the trimmed stored value, so blank or spaces-only input counts as
            // empty.
            if (Number.Length == 0)
            {
                this.AddError("Number", "Не заполнен номер документа");
            }
            else
            {
                this.RemoveError("Number");
            }
        }//checkNumber()
        void checkDescription()
        {
            if (Description.Length == 0)
            {
                this.AddError("Description", "Не заполнено назначение платежа");
            }
            else
            {
                this.RemoveError("Description");
            }
        }//checkDescription()
        void checkDebitName()
        {
            if (DebitName.Length == 0)
            {
                this.AddError("DebitName", "Не заполнено наименование плательщика");
            }
            else
            {
                this.RemoveError("DebitName");
            }
        }//checkDebitName()
        void checkCreditName()
        {
            if (CreditName.Length == 0)
            {
                this.AddError("CreditName", "Не заполнено наименование получателя");
            }
            else
            {
                this.RemoveError("CreditName");
            }
        }//checkCreditName()
        void checkDebitINN()
        {
            // The INN must be 10 or 12 characters; for example an 11-character value is rejected.
            // Only the length is tested, not the characters.
            if (DebitINN.Length != 10 && DebitINN.Length != 12)
            {
                this.AddError("DebitINN", "Некорректная длина ИНН плательщика");
            }
            else
            {
                this.RemoveError("DebitINN");
            }
        }//checkDebitINN()
        void checkCreditINN()
        {
            if (CreditINN.Length != 10 && CreditINN.Length != 12)
            {
                this.AddError("CreditINN", "Некорректная длина ИНН получателя");
            }
            else
            {
                this.RemoveError("CreditINN");
            }
        }//checkCreditINN()
        void checkSumma()
        {
            // Reads the stored amount directly rather than the Summa property; null, zero and
            // negatives all fail, any positive amount passes.
            if (CurrentItem.Sum.Amount == null || CurrentItem.Sum.Amount <= 0)
            {
                this.AddError("Summa", "Сумма документа должна быть положительной");
            }
            else
            {
                this.RemoveError("Summa");
            }
        }//checkSumma()
        void checkCreditAccount()
        {
            // Проверка длины
            if (CreditAccountNumber.Length != 20)
            {
                // The credit account follows the same steps as CheckDebitAccount: length 20, no
                // lookup in View mode, then lookup by name and updateRecipientByAccount.
                this.AddError("CreditAccountNumber", "Некорректная длина расчетного счета получателя");
            }
            else
            {
                this.RemoveError("CreditAccountNumber");
            }
            // если про форма только для просмотра объекта
            if (!this.IsEditableMode)
            {
                m_IsCorrectCredit = true;
                return;
            }
            // Установка ID нового активного счета
            m_CreditAccountId = RAccount.GetAccountIDByName(this.CurrentItem.Recipient.Acc, AccountState.OpenedClosedBalanced);
            m_IsCorrectCredit = m_CreditAccountId > 0 && m_CreditAccountId != null;
            updateRecipientByAccount();
        }//checkCreditAccount()
        void checkDebitCorAccount()
        {
            // Correspondent accounts must be exactly 20 characters, the same length required of
            // the settlement account numbers.
            if (DebitCorAccount.Length != 20)
            {
                this.AddError("DebitCorAccount", "Некорректная длина корсчета банка плательщика");
            }
            else
            {
                this.RemoveError("DebitCorAccount");
            }
        }//checkDebitCorAccount()
        void checkCreditCorAccount()
        {
            if (CreditCorAccount.Length != 20)
            {
                this.AddError("CreditCorAccount", "Некорректная длина корсчета банка получателя");
            }
            else
            {
                this.RemoveError("CreditCorAccount");
            }
        }//checkCreditCorAccount()
        void checkDebitBankName()
        {
            if (DebitBankName.Length == 0)
            {
                this.AddError("DebitBankName", "Не заполнено наименование банка плательщика");
            }
            else
            {
                this.RemoveError("DebitBankName");
            }
        }//checkDebitBankName()
        void checkCreditBankName()
        {
            if (CreditBankName.Length == 0)
            {
                this.AddError("CreditBankName", "Не заполнено наименование банка получателя");
            }
            else
            {
                this.RemoveError("CreditBankName");
            }
        }//checkCreditBankName
        void checkDebitBankBIC()
        {
            // The BIC must be exactly 9 characters; only length is tested here, and the lookup in
            // the setter is what fills bank details for a known BIC.
            if (DebitBankBIC.Length != 9)
            {
                this.AddError("DebitBankBIC", "Некорректная длина БИКа банка плательщика");
            }
            else
            {
                this.RemoveError("DebitBankBIC");
            }

        }//checkDebitBankBIC 
        void checkCreditBankBIC()
        {
            if (CreditBankBIC.Length != 9)
            {
                this.AddError("CreditBankBIC", "Некорректная длина БИКа банка получателя");
            }
            else
            {
                this.RemoveError("CreditBankBIC");
            }

        }//checkCreditBankBIC
        void checkCurrentPayCondition()
        {
            // Uses the getter, so the check passes whenever AdditionalInfo matches any item of the
            // cached condition list.
            if (CurrentPayCondition == null)
            {
                this.AddError("CurrentPayCondition", "Не указано условие оплаты платежного требования");
            }
            else
            {
                this.RemoveError("CurrentPayCondition");
            }
        }//checkCurrentPayCondition
        #endregion
        /// <summary>
        /// Проверка валютности и условия платежа для договора.
        /// </summary>
        bool IsCorrectAccounts()
        {
            // For a plain payment request the debit side must have passed its lookup, and the
            // credit account need only carry the resident currency code in its number; an outgoing
            // request applies the same rules with the sides swapped. Any other type passes.
            if (this.CurrentItem.TypeID == (long)RObjectStandardTypes.PaymentRequest)
            {
                if (!m_IsCorrectDebit)
                {
                    MessageBox.Show("По дебету должен быть указан рублевый счет договора юридического лица, " +
                            "зарегистрированный в банке. Сохранение данных невозможно!", "Ошибка сохранения",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
                else if (this.CreditAccountNumber.Substring(5, 3) != RCurrency.ResidentCurrency.ID.ToString())
                {
                    // Characters at zero-based positions 5 to 7 of the account number are compared
                    // as text with the resident currency ID; in a number shaped
                    // AAAAABBBCCCCCCCCCCCC the slice is BBB, which must spell that ID exactly.
                    MessageBox.Show("По кредиту должен быть указан рублевый счет. Сохранение данных невозможно!", "Ошибка сохранения",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
                return true;
            }
            else if (this.CurrentItem.TypeID == RPayRequestOut.TypeIDConst)
            {
                if (!m_IsCorrectCredit)
                {
                    MessageBox.Show("По кредиту должен быть указан рублевый счет договора юридического лица, " +
                            "зарегистрированный в банке. Сохранение данных невозможно!", "Ошибка сохранения",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
                else if (this.DebitAccountNumber.Substring(5, 3) != RCurrency.ResidentCurrency.ID.ToString())
                {
                    MessageBox.Show("По дебету должен быть указан рублевый счет. Сохранение данных невозможно!", "Ошибка сохранения",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
                return true;
            }
            return true;
        }//IsCorrectAccounts()

        /// <summary>
        /// Закрывает форму создания документа
        /// </summary>
        void closeForm()
        {
            // Closing by the button goes through the same override as the base close command, so
            // cancellation is recorded on both paths.
            this.OnCloseCommand();
        }//closeForm()

        protected override void OnCloseCommand()
        {
            // The base close runs first; USER_CANCEL is then added to the error collection unless
            // a save succeeded, which lets the caller tell a cancel from a completed save, as the
            // constructor left that collection empty.
            base.OnCloseCommand();
            //Ошибка [99.]/15.12.2010
            if (!this.m_bOkPressed)
            {
                this.ErrorCollection.Add(RError.USER_CANCEL);
            }
        }//OnCloseCommand()
        #region Печать документов

        /// <summary>
        /// Распечатать документ
        /// </summary>
        void PrintDoc()
        {
            // Printing to paper passes report directory Print; preview passes Screen through the
            // same method.
            PrintDoc("Print");
        }


        /// <summary>
        /// Распечатать документ
        /// </summary>
        /// <param name="reportDir">Директория отчета</param>
        void PrintDoc(string reportDir)
        {
            try
            {
                RNamedNullableValueListBase Parameters = new RNamedNullableValueList();
                RNamedNullableValue parametr;
                // The report name comes from the DOCUMENT_FORM attribute of the document's
                // metadata type; MetadataObject must be an IMetadataType or the cast throws and
                // the generic catch shows the error.
                IAttribute attribute = ((IMetadataType)(CurrentItem.MetadataObject)).Attributes
                    .FindBySystemName(AttributeSystemName.DOCUMENT_FORM);
                if (attribute != null)
                {
                    parametr = new RNamedNullableValue("ReportName", new StringWrapper(attribute.DefaultValueExpression));
                    Parameters.Add(parametr);

                    // The remaining parameters are fixed strings passed to the report operation as
                    // they are; ParametersString names the current bank operation, so an operation
                    // with ID 42 gives Операция=42;.
                    parametr = new RNamedNullableValue("CloseMasterWindowIfOk", new StringWrapper("1"));
                    Parameters.Add(parametr);

                    parametr = new RNamedNullableValue("ReportDir", new StringWrapper(reportDir));
                    Parameters.Add(parametr);

                    parametr = new RNamedNullableValue("ShowFilter", new StringWrapper("2"));
                    Parameters.Add(parametr);

                    parametr = new RNamedNullableValue("ParametersString", new StringWrapper("Операция=" + ScriptState.BankOperation.ID + ";"));
                    Parameters.Add(parametr);

                    // The document operation is started with a handler that does nothing, so this
                    // method returns without waiting for or reacting to the report.
                    ExecuteTypicalOperation(
                                    TypicalOperationSystemName.Document, // Вывод документа на печать
                                    Parameters,
                                    voidTerminated);

                }
                else
                {
                    // Without the attribute no operation is started; the user only sees this
                    // message box.
                    System.Windows.Forms.MessageBox.Show(
                        "Атрибут \"DocumentForm\" не найден, заведите атрибут и попробуйте снова",
                        "Ошибка",
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
            catch (RGeneralException error)
            {
                ShowErrors(error.ErrorCollection);
            }
            catch (Exception error)
            {
                // Other exceptions are wrapped with an empty message so they can be shown through
                // the same ErrorCollection display as RGeneralException.
                RGeneralException objGeneralException = new RGeneralException(string.Empty, error);

                ShowErrors(objGeneralException.ErrorCollection);
            }
        }//PrintDoc()


        /// <summary>
        /// Выполнение типовой операции по коду
        /// </summary>
        /// <param name="operationCode">код типовой операции</param>
        /// <param name="operationParameters">параметры, передаваемые в типовую операцию</param>
        /// <param name="handlerTerminate">хандлер, выполняемый после окончания работы функции</param>
        void ExecuteTypicalOperation(decimal operationCode, RNamedNullableValueListBase operationParameters, Action<QUARATOR.Activity.Core.IActivity> handlerTerminate)
        {
            // The decimal code is cast to long before the lookup, which drops any fractional part.
            ITypicalOperation operation = RTypicalOperation.GetOperation((long)operationCode);
            ExecuteTypicalOperation(operation, operationParameters, handlerTerminate);
        }//ExecuteTypicalOperation()

        /// <summary>
        /// Выполнение типовой операции по системному имени
        /// </summary>
        /// <param name="operationName">системное имя типовой операции</param>
        /// <param name="operationParameters">параметры, передаваемые в типовую операцию</param>
        /// <param name="handlerTerminate">хандлер, выполняемый после окончания работы функции</param>
        void ExecuteTypicalOperation(TypicalOperationSystemName operationName, RNamedNullableValueListBase operationParameters, Action<QUARATOR.Activity.Core.IActivity> handlerTerminate)
        {
            ITypicalOperation operation = RTypicalOperation.GetOperation(operationName);
            ExecuteTypicalOperation(operation, operationParameters, handlerTerminate);
        }//ExecuteTypicalOperation()

        /// <summary>
        /// Выполнение типовой операции по объекту типовой операции
        /// </summary>
        /// <param name="typicalOperation">объект типовой операции</param>
        /// <param name="operationParameters">параметры, передаваемые в типовую операцию</param>
        /// <param name="handlerTerminate">хандлер, выполняемый после окончания работы функции</param>
        void ExecuteTypicalOperation(ITypicalOperation typicalOperation, RNamedNullableValueListBase operationParameters, Action<QUARATOR.Activity.Core.IActivity> handlerTerminate)
        {
            RNamedNullableValueListBase parameters;
            // A null operation is ignored: no engine starts and the terminate handler never runs.
            if (typicalOperation != null)
            {

                // A null or empty parameter list is replaced with a fresh empty list, so the
                // engine always receives a non-null list.
                if (operationParameters != null && operationParameters.Count() > 0)
                {
                    parameters = operationParameters;
                }
                else
                {
                    parameters = new RNamedNullableValueList();

                }

                // The engine is resolved from the service locator on each call rather than held in
                // a field.
                QUARATOR.Activity.OperationEngine.IOperationEngineActivity objOES =
                QUARATOR.Unity.Core.ServiceLocator.Instance.Resolve<QUARATOR.Activity.OperationEngine.IOperationEngineActivity>();

                // Subscribing before Start means the handler is in place even if the engine
                // terminates while Start is still running.
                objOES.Terminated += new QUARATOR.Activity.Core.TerminateEventHandler(handlerTerminate);
                objOES.Start(typicalOperation, parameters);
            }
        }//ExecuteTypicalOperation

        /// <summary>
        /// Пустая функция для обработки событий
        /// </summary>
        /// <param name="objActivity">объект активности, из которой вызывается функция</param>
        void voidTerminated(IActivity objActivity) { }
        #endregion
        #endregion
    }//class PayRequestViewModel
}//namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
