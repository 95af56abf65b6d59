/*
 * Drives the form that links a client to a stop-list entry as an Approved match. The constructor
 * loads the entry, the entry's stop-list and the client from IDs held by
 * ClientAddLinkToStoplistActivity. OnOkCommand runs SaveStoplistMatch inside a transaction on a
 * pooled save provider. If that attempt raises an RGeneralException, the errors are shown, and
 * when ShowErrors returns true the whole save is tried once more. SaveStoplistMatch requires a
 * search mask for the client's type and asks before re-including a previously excluded client. It
 * then deletes earlier Approved matches, saves the new match and adds a history record to the
 * provider.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.Legal;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities;
using QUARATOR.FinancialMonitoring.Services;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels
{
    public class ClientAddLinkToStoplistViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// The message-box service is resolved from the ServiceLocator on first use and cached for
        /// every later call.
        /// </summary>
        private IMessageBoxService messageBox;

	    protected IMessageBoxService MessageBox
		{
			get 
            {
                if (this.messageBox == null)
                    this.messageBox = QUARATOR.Unity.Core.ServiceLocator.Instance.Resolve<IMessageBoxService>();

                return this.messageBox;
			}
		}
        
        private IClient m_Client;
        private IStoplist m_Stoplist;
        private IStoplistEntry m_StoplistEntry;

        public ClientAddLinkToStoplistViewModel(IActivity activity)
            : base(activity)
        {
            

            // The entry is loaded first because the stop-list is read from it. The client is
            // looked up by both ID and type, and `as IClient` leaves Client null if the object is
            // not a client.
            ClientAddLinkToStoplistActivity Activity = (ClientAddLinkToStoplistActivity)activity;

                this.StoplistEntry = RBusinessObjectFactory.Current.GetObject<IStoplistEntry>(Activity.StoplistSubjectId);

            this.Stoplist = StoplistEntry.Stoplist;

            this.Client = RBusinessObjectFactory.Current.GetObject(Activity.ClientId, Activity.ClientTypeId) as IClient;
        }

        /// <summary>
        /// IsEnabled and IsReadOnly are always opposites, and both follow IsCanEditObject.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return this.IsCanEditObject;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return !this.IsCanEditObject;
            }
        }

        /// <summary>
        /// Exactly one of the two buttons is visible: Delete in Delete mode, OK in every other
        /// mode.
        /// </summary>
        public bool IsDeleteButtonVisible
        {
            get
            {
                // определение режима работы
                return this.EditMode == ViewModelEditMode.Delete;
            }
        }

        public bool IsOkButtonVisible
        {
            get
            {
                // определение режима работы
                return this.EditMode != ViewModelEditMode.Delete;
            }
        }
        
        /// <summary>
        /// Подлежащий проверке клиент
        /// </summary>
        public IClient Client
        {
            get
            {
                return this.m_Client;
            }
            // ClientName is derived from Client, so it is raised here as well for bindings to
            // refresh.
            set
            {
                m_Client = value;

                RaisePropertyChanged(() => Client);
                RaisePropertyChanged(() => ClientName);
            }
        }

        /// <summary>
        /// Возвращает короткое наименование организации, или ФИО и данные о рожд.
        /// </summary>
        public string ClientName
        {
            get
            {
                string res = "";
                // A client that is not INatural is cast to ILegal and shown by its ShortName.
                if (this.Client is INatural)
                {
                    res = ((INatural)Client ).FullName;
                }
                else
                {
                    res = ((ILegal)Client).ShortName;
                }

                return res;
            }
        }

        public IStoplist Stoplist
        {
            get
            {
                return this.m_Stoplist;
            }
            set
            {
                this.m_Stoplist = value;

                this.RaisePropertyChanged(() => Stoplist);
            }
        }

        public IStoplistEntry StoplistEntry
        {
            get
            {
                return this.m_StoplistEntry;
            }
            set
            {
                this.m_StoplistEntry = value;

                this.RaisePropertyChanged(() => StoplistEntry);
            }
        }

        /// <summary>
        /// This is copied into the new match's Remark when it is saved.
        /// </summary>
        public string Comment { get; set; }

        #region Команды представлений и их методы

        #region Переопределенные методы


        /// <summary>
        /// All work happens under a lock on the pooled provider and inside its transaction. The
        /// form closes only through base.OnOkCommand after a commit. Other outcomes roll back,
        /// record the errors in the script state and leave the form open.
        /// </summary>
        protected override void OnOkCommand()
        {
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                lock (provider)
                {
                    try
                    {
                        provider.BeginTransaction(this.ScriptState);

                        // сохраняем совпадение
                        this.SaveStoplistMatch(provider);

                        // Если все ок, отправляем операцию в базу
                        provider.Commit();
                        // закрываем окно
                        base.OnOkCommand();
                    }
                    catch (RGeneralException ee)
                    {
                        // The transaction is rolled back only if it is still active, because the
                        // failure may have happened after the commit.
                        if (provider.IsTransactionActive)
                            provider.Rollback();

                        // Подтверждение/отмена совпадания
                        bool succed = base.ShowErrors(ee.ErrorCollection);
                        
                        // Повторяем отбработку ошибки
                        if (succed)
                        {
                            // The retry starts a fresh transaction and repeats the whole save,
                            // including the re-inclusion prompt.
                            try
                            {
                                provider.BeginTransaction(this.ScriptState);

                                // сохраняем совпадение
                                this.SaveStoplistMatch(provider);

                                // Если все ок, отправляем операцию в базу
                                provider.Commit();

                                // закрываем окно
                                base.OnOkCommand();
                            }
                            catch (RGeneralException eRepeat)
                            {
                                // если есть невключаемые ошибки
                                if (eRepeat.ErrorCollection.GetOnlyErrorsCollection.Count > 0)
                                {
                                    // Blocking errors in the retry's collection mean the save is
                                    // abandoned: the transaction is rolled back, the errors are
                                    // recorded and then shown.
                                    if (provider.IsTransactionActive)
                                        provider.Rollback();

                                    // добавляем ошибки в скриптовое состояние
                                    ScriptState.ErrorCollection.Add(eRepeat);
                                    base.ShowErrors(eRepeat.ErrorCollection);
                                }
                                else if (provider.IsTransactionActive)
                                {
                                    // Only non-blocking errors remain, so the still-open
                                    // transaction is committed and the form closes.
                                    provider.Commit();

                                    base.OnOkCommand();
                                }
                            }
                            catch(Exception eRepeat)
                            {
                                // Any other failure during the retry is rolled back, recorded and
                                // shown, and the form stays open.
                                if (provider.IsTransactionActive)
                                    provider.Rollback();

                                // добавляем ошибки в скриптовое состояние
                                ScriptState.ErrorCollection.Add(eRepeat);
                                base.ShowErrors(eRepeat);
                            }
                        }
                        // при отмене подтверждения совпадения со стоп-листом
                        // else ничего не должно быть
                    }
                    catch (Exception e)
                    {
                        // A failure in the first attempt that is not an RGeneralException gets no
                        // retry. It is rolled back, recorded and shown.
                        if (provider.IsTransactionActive)
                            provider.Rollback();

                        // добавляем ошибки в скриптовое состояние
                        ScriptState.ErrorCollection.Add(e);
                        base.ShowErrors(e);
                    }
                }
            }
        }

        /// <summary>
        /// Метод, определяющий доступность комманды подтверждения
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        protected override bool OnCanOkCommand(object param)
        {
            // The OK command is always enabled. Checks happen during the save instead.
            return true;
        }

        #endregion Переопределенные методы


        #endregion Команды представлений и их методы

        #region Методы

        /// <summary>
        /// Сохранение связи клиента с записью стоп-листа
        /// метод проверяет статус клиента в данном стоп-листе,
        /// если он ранее был удален, перед сохранением, нужно проверить, 
        /// хочет ли операционист удалить его из стоп-листа
        /// </summary>
        /// <param name="provider"></param>
        /// <returns></returns>
        private void SaveStoplistMatch(IRSaveProvider provider)
        {
            // This becomes false only when the user declines re-inclusion. Nothing is then
            // written, the method returns normally, and the caller still commits and closes the
            // form.
            bool succed = true;
            

            // At least one mask must target the client's type. For example, a stop-list whose
            // masks all target legal clients rejects a natural client.
            bool StoplistEntryRightsOK = ((RStoplist)Stoplist).StoplistSearchMasks.Count(mask => (long)mask.DestinationObjectType == Client.TypeID) > 0;
            if (!StoplistEntryRightsOK)
                throw new RGeneralException("В стоп-листе должна быть хотя бы одна маска поиска!");
            
            // проверяем статус данной связи клиента с записью
            StoplistSearchResultsGetter Getter = new StoplistSearchResultsGetter() { StoplistID = this.Stoplist.ID,
                                                                                     StoplistEntryID = this.StoplistEntry.ID,
                                                                                     StoplistMatchState = StoplistMatchStatus.Excluded,
                                                                                     MemberID = this.Client.ID,
                                                                                     MemberTypeID = (decimal)this.Client.TypeID };
            // A Result of 1 is treated as an existing Excluded match for this client and entry,
            // and it triggers the confirmation prompt.
            Getter.Execute();

            //проверяем была ли запись ранее удалена? Выдаем соотв предупреждение
            if (Getter.Result == 1)
            {
                // Проверяем, какая кнопка была нажата 
                MessageBoxServiceResult result = MessageBox.Show("Клиент был ранее принудительно исключен из стоп-листа по данной записи. Вы желаете заново включить его в стоп-лист?", "Предупреждение", MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Question);

                // The prompt is shown while the transaction is open, so the transaction stays
                // active until the user answers.
                if (result == MessageBoxServiceResult.Yes)
                {
                    //сбрасываем статус, для того, чтобы правильно создалась запись и связь с контроллирующим органом
                    StoplistMatchDeleter DelResend = new StoplistMatchDeleter() { StoplistID = Stoplist.ID,
                                                                                  StoplistSubjectNumber = this.StoplistEntry.Number,
                                                                                  MemberID = this.Client.ID,
                                                                                  MemberTypeID = (decimal)this.Client.TypeID,
                                                                                  MatchStatus = StoplistMatchStatus.Excluded };
                    // The Excluded match is removed so the new Approved match and its link can be
                    // created without a conflict.
                    DelResend.Execute(provider);
                }
                else
                {
                    succed = false;
                }
            }

            if (succed)
            {

                // стираем прошлые ошибки сопоставления c выбранным стоп-листом
                StoplistMatchDeleter StoplistMatchdel = new StoplistMatchDeleter() { StoplistID = Stoplist.ID,
                                                                                     StoplistSubjectNumber = 0,
                                                                                     MemberID = this.Client.ID,
                                                                                     MemberTypeID = (decimal)this.Client.TypeID,
                                                                                     MatchStatus = StoplistMatchStatus.Approved,
                                                                                     Mask = ((RStoplist)Stoplist).StoplistSearchMasks.Where(mask => (long)mask.DestinationObjectType == Client.TypeID && mask.Priority == 1).FirstOrDefault().BitMask
                };
                // The priority-1 mask for the client's type is used both for this deletion and for
                // the new match, so the two agree on the mask. The entry number passed is 0, and
                // the status is Approved.
                StoplistMatchdel.Execute(provider);

                // создаем запись созапоставлении проверяемого клиента стоп-листу стоп-листа
                RStoplistMatch NewStoplistMatch = RStoplistMatch.LoadByParameters(this.StoplistEntry.ID, this.Stoplist.ID, this.StoplistEntry.Number, this.Client.ID,
                    (RObjectStandardTypes?)this.Client.TypeID, StoplistMatchStatus.Approved, ((RStoplist)Stoplist).StoplistSearchMasks.Where(mask => (long)mask.DestinationObjectType == Client.TypeID && mask.Priority == 1).FirstOrDefault().BitMask);

                #region Комментарий

                NewStoplistMatch.Remark = this.Comment;
                #endregion

                // A manually created link is stored with coefficient 1 and the current local time
                // as its match date.
                NewStoplistMatch.MatchingCoefficient = 1;

                NewStoplistMatch.MatchDate = System.DateTime.Now;

                // The match is saved through the same provider, so it commits or rolls back with
                // the rest of the transaction in OnOkCommand.
                NewStoplistMatch.Save(provider);

                //добавляем запись объекта в историю
                RClientStoplistHistoryInfo info = new RClientStoplistHistoryInfo(this.Client);
                // The client's stop-list history record is added to the provider's HistoryObjects,
                // alongside the match saved on the same provider.
                provider.HistoryObjects.Add(info);
            }
        }

        #endregion Методы
    }
}
