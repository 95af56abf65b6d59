/*
 * Drives a frame where the operator enters a remittance number (CNR), looks the remittance up
 * through an external payment system service and saves the chosen one. findRemittance checks CNR
 * and uses an RContactRemittanceCNRFindService as the adapter of a fresh
 * RContactRemittanceCollection. It loads that collection inside a transaction that is always
 * rolled back, and sets ContactRemittance to the item whose ID equals ScriptState.SEID. OK is
 * enabled only once ContactRemittance is set. OnOkCommand then asks for confirmation and runs
 * saveRemittance in its own committed transaction, closing the frame only when m_isCorrectEnd
 * became true. After a committed save the activity receives the point of service ID, remittance ID
 * and remittance type ID.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Payment;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.External_System;
using QUARATOR.Payment.DALDAVEL.Applications.Activities;
using QUARATOR.ViewModel.Core;
using QUARATOR.XamlControls;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Модель представления окна поиска перевода.
    /// </summary>
    public class ContactRemittancesPaymentFindTRNViewModel : RBaseEditablePhaseViewModel
    {
        #region Поля

        /// <summary>
        /// Номер перевода.
        /// </summary>
        string m_CNR;
        /// <summary>
        /// Перевод.
        /// </summary>
        RContactRemittance m_ContactRemittance;
        /// <summary>
        /// Признак корректности номера перевода.
        /// </summary>
        bool m_isCNRValid;
        /// <summary>
        /// Признак корректного завершения кадра.
        /// </summary>
        bool m_isCorrectEnd;
        /// <summary>
        /// Отделение банка.
        /// </summary>
        decimal m_pointOfServiceId;

        /// <summary>
        /// Коллекция контактных переводов.
        /// </summary>
        RContactRemittanceCollection m_ContactRemittanceCollection;

        /// <summary>
        /// Точка обслуживания.
        /// </summary>
        RPointOfService objPointOfService;

        #endregion // Поля

        #region Конструкторы
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="activity">Активность.</param>
        public ContactRemittancesPaymentFindTRNViewModel(IActivity activity)
            : base(activity)
        {
            // Reads the point of service ID from the activity, storing -1 when the activity, the
            // value holder or its value is absent.
            m_pointOfServiceId = ((ContactRemittancesPaymentFindTRNActivity)Activity)?.PointOfServiceId?.Value != null ? ((ContactRemittancesPaymentFindTRNActivity)Activity).PointOfServiceId.Value.Value : -1;
            // Stays false until saveRemittance commits, and OnOkCommand closes the frame only when
            // it is true.
            m_isCorrectEnd = false;
            ContactRemittancesPaymentFindTRNActivity LocalActivity = activity as ContactRemittancesPaymentFindTRNActivity;
            // A remittance number passed in by the activity prefills CNR, so a search can start
            // without typing it; the setter raises the change notice for the bound field.
            if (!LocalActivity.RemittanceNumber.IsNull)
            {
                CNR = LocalActivity.RemittanceNumber.Value;
            }
        }
        #endregion // Конструкторы

        #region Свойства

        /// <summary>
        /// Номер перевода.
        /// </summary>
        public string CNR
        {
            get
            {
                return m_CNR;
            }
            set
            {
                m_CNR = value;
                RaisePropertyChanged("CNR");
            }
        }

        /// <summary>
        /// Перевод.
        /// </summary>
        public RContactRemittance ContactRemittance
        {
            get
            {
                return m_ContactRemittance;
            }
            set
            {
                // Replacing the remittance re-raises every derived display property below, because
                // their getters read through ContactRemittance and the bindings would otherwise
                // keep showing the previous remittance's names, sum, currency and state.
                m_ContactRemittance = value;
                RaisePropertyChanged(() => ContactRemittance);
                RaisePropertyChanged(() => ContactRemittancePayerClientNAMF);
                RaisePropertyChanged(() => ContactRemittancePayerClientNAMI);
                RaisePropertyChanged(() => ContactRemittancePayerClientNAMO);
                RaisePropertyChanged(() => ContactRemittanceClientSourceDocClientNAMF);
                RaisePropertyChanged(() => ContactRemittanceClientSourceDocClientNAMI);
                RaisePropertyChanged(() => ContactRemittanceClientSourceDocClientNAMO);
                RaisePropertyChanged(() => ContactRemittanceSumAmount);
                RaisePropertyChanged(() => ContactRemittanceSumCurrencyShortName);
                RaisePropertyChanged(() => ContactRemittanceStateName);                       
            }
        }

        /// <summary>
        /// Признак корректности номера перевода.
        /// </summary>
        public bool IsCNRValid
        {
            get
            {
                return m_isCNRValid;
            }
            set
            {
                // Set false by findRemittance and saveRemittance on an empty CNR, and by the
                // search when ScriptState already holds errors.
                m_isCNRValid = value;
                RaisePropertyChanged("IsCNRValid");
            }
        }

        /// <summary>
        /// Коллекция контактных переводов.
        /// </summary>
        public RContactRemittanceCollection ContactRemittanceCollection
        {
            get
            {
                return this.m_ContactRemittanceCollection;
            }
            set
            {
                this.m_ContactRemittanceCollection = value;
                this.RaisePropertyChanged("ContactRemittanceCollection");
            }
        }

        /// <summary>
        /// Точка обслуживания через которую необходимо осуществлять поиск перевода.
        /// </summary>
        private RPointOfService PointOfService
        {
            get
            {
                // Resolved once from ScriptState.Department and cached. A null result is not
                // cached, so the lookup repeats on the next access and findRemittance reports the
                // missing point of service.
                if (objPointOfService != null)
                    return objPointOfService;
                else
                {
                    objPointOfService = RPointOfService.GetPointOfService(ScriptState.Department, new RAnyService(161));
                    return objPointOfService;
                }
            }
        }

        /// <summary>
        /// Получить или установить Фамилия плательщика.
        /// </summary>
        public string ContactRemittancePayerClientNAMF
        {
            get
            {
                // Returns empty text while nothing is selected, which keeps the binding valid
                // before a search. The setter writes straight into the remittance's payer client,
                // so it needs a selected remittance.
                if (ContactRemittance == null)
                    return string.Empty;
                else
                    return ContactRemittance.Payer.Client.NAMF;
            }
            set
            {
                ContactRemittance.Payer.Client.NAMF = value;
                RaisePropertyChanged(() => ContactRemittancePayerClientNAMF);
            }
        }

        /// <summary>
        /// Получить или установить Имя плательщика.
        /// </summary>
        public string ContactRemittancePayerClientNAMI
        {
            get
            {
                if (ContactRemittance == null)
                    return string.Empty;
                else
                    return ContactRemittance.Payer.Client.NAMI;
            }
            set
            {
                ContactRemittance.Payer.Client.NAMI = value;
                RaisePropertyChanged(() => ContactRemittancePayerClientNAMI);
            }
        }

        /// <summary>
        /// Получить или установить Отчество плательщика.
        /// </summary>
        public string ContactRemittancePayerClientNAMO
        {
            get
            {
                if (ContactRemittance == null)
                    return string.Empty;
                else
                    return ContactRemittance.Payer.Client.NAMO;
            }
            set
            {
                ContactRemittance.Payer.Client.NAMO = value;
                RaisePropertyChanged(() => ContactRemittancePayerClientNAMO);
            }
        }

        /// <summary>
        /// Получить или установить Фамилия получателя.
        /// </summary>
        public string ContactRemittanceClientSourceDocClientNAMF
        {
            get
            {
                // Recipient names come from the client of ClientSourceDoc. As with the payer
                // fields, they are empty while nothing is selected, and the setter needs a
                // selected remittance.
                if (ContactRemittance == null)
                    return string.Empty;
                else
                    return ContactRemittance.ClientSourceDoc.Client.NAMF;
            }
            set
            {
                ContactRemittance.ClientSourceDoc.Client.NAMF = value;
                RaisePropertyChanged(() => ContactRemittanceClientSourceDocClientNAMF);
            }
        }

        /// <summary>
        /// Получить или установить Имя получателя.
        /// </summary>
        public string ContactRemittanceClientSourceDocClientNAMI
        {
            get
            {
                if (ContactRemittance == null)
                    return string.Empty;
                else
                    return ContactRemittance.ClientSourceDoc.Client.NAMI;
            }
            set
            {
                ContactRemittance.ClientSourceDoc.Client.NAMI = value;
                RaisePropertyChanged(() => ContactRemittanceClientSourceDocClientNAMI);
            }
        }

        /// <summary>
        /// Получить или установить Отчество получателя.
        /// </summary>
        public string ContactRemittanceClientSourceDocClientNAMO
        {
            get
            {
                if (ContactRemittance == null)
                    return string.Empty;
                else
                    return ContactRemittance.ClientSourceDoc.Client.NAMO;
            }
            set
            {
                ContactRemittance.ClientSourceDoc.Client.NAMO = value;
                RaisePropertyChanged(() => ContactRemittanceClientSourceDocClientNAMO);
            }
        }

        /// <summary>
        /// Сумма перевода.
        /// </summary>
        public string ContactRemittanceSumAmount
        {
            get
            {
                // Amount, currency and state have no setters; they change only when
                // ContactRemittance is replaced, and its setter raises their notices.
                if (ContactRemittance == null)
                    return string.Empty;
                else
                    return ContactRemittance.Sum.Amount.ToString();
            }
        }

        /// <summary>
        /// Валюта перевода.
        /// </summary>
        public string ContactRemittanceSumCurrencyShortName
        {
            get
            {
                if (ContactRemittance == null)
                    return string.Empty;
                else
                    return ContactRemittance.Sum.Currency.ShortName;
            }
        }

        /// <summary>
        /// Состояние перевода.
        /// </summary>
        public string ContactRemittanceStateName
        {
            get
            {
                if (ContactRemittance == null)
                    return string.Empty;
                else
                    return ContactRemittance.State.Name;
            }
        }
        #endregion

        #region RelayCommands

        /// <summary>
        /// Команда поиска перевода.
        /// </summary>
        public ICommand FindRemittanceCommand
        {
            get
            {
                // A new command is built on each read; it runs the search with the CNR current at
                // execution time.
                return new RDelegateCommand(() =>
                {
                    findRemittance();
                });
            }
        }
        #endregion // RelayCommands

        #region Методы

        /// <summary>
        /// Метод осуществляет поиск перевода по КНП из внешней ПС
        /// </summary>
        private void findRemittance()
        {
            RContactRemittanceCNRFindService findContactRemittanceService = null;
            // Both flags start true. The property drives the binding, while the local copy decides
            // below whether the search runs, because the exception thrown on an empty CNR is
            // caught here rather than leaving the method.
            IsCNRValid = true;
            bool isCNRValid = true;

            #region Проверка корректности номера перевода
            try
            {
                // Null and empty CNR are rejected; a CNR made only of spaces passes this check.
                if(CNR == null || CNR == string.Empty)
                {
                    IsCNRValid = false;
                    isCNRValid = false;
                    throw new RGeneralException("КНП не заполнен");
                }
            }
            catch(RGeneralException ex)
            {
                ShowErrors(ex.ErrorCollection);
            }
            #endregion

            #region Поиск перевода
            if (isCNRValid)
            {
                // The provider comes from the pool and is disposed by the using block; the lock
                // serialises this block with any other code that locks the same provider.
                using (IRSaveProvider p = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                lock (p)
                {//Начало блока транзакции
                  // The search runs inside a transaction that the finally block always rolls back,
                  // so loading writes nothing to the database; saving happens later in
                  // saveRemittance.
                  p.BeginTransaction(ScriptState);
                  try
                  {
                    try
                    {
                      // Reading PointOfService here triggers its lazy lookup. Without a point of
                      // service the service cannot be given IdPointOfService, so an error is
                      // raised before the service is built.
                      if (PointOfService == null)
                        throw new RGeneralException("Не найдена точка обслуживания, от имени которой должен отправляться запрос в платежную систему");

                      // Создаем сервис
                      findContactRemittanceService = new RContactRemittanceCNRFindService();
                      findContactRemittanceService.CNR = CNR;
                      findContactRemittanceService.IdPointOfService = PointOfService.ID;
                      // SEID goes to the service as IdRemittance and is also the ID matched below
                      // to choose ContactRemittance.
                      findContactRemittanceService.IdRemittance = ScriptState.SEID.Value;
                      // ScriptState must be set before Load, because the service's IdPerson,
                      // IdDocumentType and OperationID getters read it.
                      findContactRemittanceService.ScriptState = ScriptState;

                      // IsCNRValid here reflects errors already present in ScriptState before the
                      // load, not the outcome of this search.
                      if(ScriptState.ErrorCollection.Count != 0)
                      {
                          IsCNRValid = false;
                      }
                      else
                      {
                          IsCNRValid = true;
                      }

                       // Делаем его адаптером коллекции переводов
                       ContactRemittanceCollection = new RContactRemittanceCollection();
                       // Clearing the selection first disables OK and blanks the bound fields, so
                       // a failed search does not leave the previous remittance selectable.
                       ContactRemittance = null;
                       // With the find service as adapter, Load reads through that service's
                       // procedure using its CNR, point of service and SEID parameters.
                       ContactRemittanceCollection.Adapter = findContactRemittanceService;
                       // Производим загрузку
                       ContactRemittanceCollection.Load();
                       // Выставляем признак новизны
                       foreach (RContactRemittance ObjectContactRemittance in ContactRemittanceCollection)
                         ObjectContactRemittance.New = true;
                       // Если во время поиска вернулась ошибка
                       if (!String.IsNullOrEmpty(findContactRemittanceService.Error))
                         throw (new RGeneralException(findContactRemittanceService.Error, findContactRemittanceService.ErrorParams));  
                       // Если контактный перевод не найден
                       if (m_ContactRemittanceCollection.Count() == 0)
                         throw (new RGeneralException("S0025",m_CNR));  
                       // Выбираем текущий перевод и загружаем связанные объекты
                       foreach (RContactRemittance ObjectContactRemittance in m_ContactRemittanceCollection)
                         {
                             // Only an item whose ID equals SEID becomes ContactRemittance. If
                             // none matches, the selection stays null and OK stays disabled even
                             // though the collection loaded; with several matches, the last one
                             // wins.
                             if(ObjectContactRemittance.ID == ScriptState.SEID.Value)
                             {
                                 this.ContactRemittance = ObjectContactRemittance;
                             }
                             // Загружаем все связанные объекты
                             ObjectContactRemittance.LoadAll();
                             // New is set again after LoadAll, so every loaded item ends marked
                             // new; saveRemittance sets it once more before saving.
                             ObjectContactRemittance.New = true;
                         }
                    }
                    catch (RGeneralException ex)
                    {
                        // Service errors, a missing point of service and the not-found case all
                        // end here and are shown; the rollback still runs.
                        ShowErrors(ex.ErrorCollection);
                    }
                    catch (Exception ex)
                    {
                        //Информация об ошибке
                        RErrorCollection errorCollection = new RErrorCollection(ex);

                        // Any other exception is wrapped in an error collection and shown instead
                        // of leaving the command handler.
                        ShowErrors(errorCollection);
                    }
                  }
                  finally
                  {
                      // Reached on success as well, so the found remittance lives only in memory
                      // until saveRemittance stores it.
                      p.Rollback();
                  }
                }//Конец блока транзакции
                }

            }
            #endregion
        }

        /// <summary>
        /// Метод осуществляет запись перевода в базу
        /// </summary>
        private void saveRemittance()
        {
            // Reset at the start so that every failing path below leaves OnOkCommand unable to
            // close the frame.
            m_isCorrectEnd = false;
            // The provider is taken from the pool and disposed when the save ends, as in the search.
            IRSaveProvider saver = REnvironment.Current.SaveProviderPool.GetProvider();
            #region Проверка корректности номера перевода и выбора перевода
            try
            {
                // Checked again because OnCanOkCommand looks only at ContactRemittance, not at
                // CNR.
                if (CNR == null || CNR == string.Empty)
                {
                    IsCNRValid = false;
                    throw new RGeneralException("КНП не заполнен");
                }
                if (ContactRemittance != null)
                {
                    ContactRemittance.New = true;
                }
                else
                    throw new RGeneralException("Перевод не выбран");
            }
            catch (RGeneralException ex)
            {
                // The early return skips the save block, whose finally would otherwise dispose the
                // provider, so it is disposed here.
                saver.Dispose();
                ShowErrors(ex.ErrorCollection);
                return;
            }
            #endregion
            #region Сохранение перевода
            try
            {
                saver.BeginTransaction(ScriptState);
                // VerifyUnique runs inside the same transaction as the save; anything it throws
                // lands in the catch below and is rolled back.
                ContactRemittance.VerifyUnique(saver);
                ContactRemittance.New = true;
                // The saved remittance takes the current SEID as its ID. For the item chosen by
                // the search this is the value it already held, since it was picked by ID == SEID.
                ContactRemittance.ID = ScriptState.SEID.Value;

                ContactRemittance.NeedUserValidate = false;
                ContactRemittance.Save(saver);

                saver.Commit();

            }
            catch (Exception ex)
            {
                RErrorCollection errorCollection = new RErrorCollection(ex);
                // Rollback is called only while a transaction is still active, because the
                // exception can come from BeginTransaction itself or after Commit has ended the
                // transaction.
                if (saver.IsTransactionActive)
                    saver.Rollback();
                ShowErrors(errorCollection);
                // The finally still runs after this return, so the provider is disposed and
                // m_isCorrectEnd stays false.
                return;
            }
            finally
            {
                saver.Dispose();
            }
            #endregion
            // Reached only after Commit. The point of service, remittance ID and remittance type
            // are then written back to the activity.
            m_isCorrectEnd = true;
            if (m_isCorrectEnd)
            {
                ((ContactRemittancesPaymentFindTRNActivity)Activity).PointOfServiceId.Value = PointOfService.ID;
                ((ContactRemittancesPaymentFindTRNActivity)Activity).RemittanceID.Value = ContactRemittance.ID; // Присваивание идентификатора перевода
                ((ContactRemittancesPaymentFindTRNActivity)Activity).RemittanceTypeID.Value = ContactRemittance.TypeID;// Присваивание типа перевода
            }
        }
        #endregion // Методы

        #region Реализация интерфейса ICanExecuteCommand

        /// <summary>
        /// Метод вызывается при нажатии на кнопку "ОК".
        /// </summary>
        protected override bool OnCanOkCommand()
        {
            // OK is allowed only after a search has picked a remittance.
            if(ContactRemittance == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Метод вызывается при закрытии на кадра на кнопку "ОК".
        /// </summary>
        protected override void OnOkCommand()
        {
            MessageBoxResult r;

            // Nothing is saved unless the operator answers Yes.
            r = MessageBox.Show("Вы действительно хотите продолжить?", "Сохранение перевода", MessageBoxButton.YesNo);

            if (r == MessageBoxResult.Yes)
            {
                try
                {
                    saveRemittance();
                }
                catch (RGeneralException ex)
                {
                    ShowErrors(ex.ErrorCollection);
                }
                catch (Exception ex)
                {
                    RGeneralException catchEx = new RGeneralException(string.Empty, ex);
                    ShowErrors(catchEx.ErrorCollection);
                }

                // The frame closes only after a committed save; on any error it stays open with
                // the errors shown.
                if (m_isCorrectEnd)
                    base.OnOkCommand();
            }
            else
            {
                if(r == MessageBoxResult.No)
                {
                    // Declining records USER_CANCEL in ScriptState and leaves the frame open.
                    ScriptState.ErrorCollection.Add( new RError("USER_CANCEL") );
                }
            }
        }

        /// <summary>
        /// Метод задает обработчик закрытия кадра по кнопке "ЗАКРЫТЬ".
        /// </summary>
        protected override void OnCloseCommand()
        {
            MessageBoxResult r;

            // Closing needs confirmation; answering No leaves the frame open with nothing changed.
            r = MessageBox.Show("Вы действительно хотите прервать операцию и выйти?", "Прерывание операции", MessageBoxButton.YesNo);

            if (r == MessageBoxResult.Yes)
            {
                try
                {
                    base.OnCloseCommand();
                }
                catch (RGeneralException ex)
                {
                    // Errors raised while closing are shown instead of propagating to the caller.
                    ShowErrors(ex.ErrorCollection);
                }
                catch (Exception ex)
                {
                    RGeneralException catchEx = new RGeneralException(string.Empty, ex);
                    ShowErrors(catchEx.ErrorCollection);
                    return;
                }
            }
        }
        #endregion // Реализация интерфейса ICanExecuteCommand
    }
}
