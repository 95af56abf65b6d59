using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using QUARATOR.Core;
using QUARATOR.Core.Event;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.TypeManager;
using QUARATOR.Activity.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Core.OperationEngine;
using System.Windows.Input;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Сообщение монитора сообщений
    /// </summary>
    class ExternalMessageModel : ObservableObject
    {
        #region Поля

        // Имя
        private string m_sName;

        // Дата получения
        private DateTime m_dtReceivedDate;

        #endregion

        #region Свойства

        // Наименование
        public string Name
        {
            get
            {
                return m_sName;
            }
            set
            {
                m_sName = value;
                RaisePropertyChanged<string>(() => Name);
            }
        }

        // Дата получения
        public DateTime ReceivedDate
        {
            get
            {
                return m_dtReceivedDate;
            }
            set
            {
                m_dtReceivedDate = value;
                RaisePropertyChanged<DateTime>(() => ReceivedDate);
            }
        }

        #endregion
    }

    /// <summary>
    /// Компаратор по дате получения сообщения
    /// </summary>
    class RMessageMonitorItemComparer : Comparer<ExternalMessageModel>
    {
        /// <summary>
        /// Сравнение элементов
        /// </summary>
        /// <param name="x">Левый сравниваемый элемент</param>
        /// <param name="y">Правый сравниваемый элемент</param>
        /// <returns>Результат сравнения</returns>
        public override int Compare(ExternalMessageModel x, ExternalMessageModel y)
        {
            // The arguments are swapped (y before x), so later ReceivedDate sorts first and the
            // protocol shows newest entries on top.
            return DateTime.Compare(y.ReceivedDate, x.ReceivedDate);
        }
    }

    /// <summary>
    /// Коллекция с сообщениями монитора сообщений
    /// </summary>
    class ExternalMessageModelCollection : ObservableCollection<ExternalMessageModel>, ICollectionViewFactory
    {
        #region ICollectionViewFactory Members

        /// <summary>
        /// The collection supplies its own view type, so bindings over it get an
        /// RListCollectionView instead of the default view.
        /// </summary>
        public System.ComponentModel.ICollectionView CreateView()
        {
            // Представление коллекции
            return new QUARATOR.Collection.RListCollectionView(this);
        }

        #endregion
    }

    /// <summary>
    /// Модель представления для монитора сообщений политики внешних систем
    /// </summary>
    public class ExternalMessageMonitorViewModel : RBasePhaseViewModel
    {
        #region Поля

        private ExternalMessageModelCollection m_ExternalMessageModelCollection;
        private QUARATOR.Common.IRSaveProvider m_Provider;
        private RDelegateCommand m_BackCommand;

        #endregion

        #region Конструктор

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="activity">Активность</param>
        public ExternalMessageMonitorViewModel(IActivity activity) : base(activity) { }

        #endregion

        #region Методы, вызываемые внешним контейнером

        /// <summary>
        /// Обработка инициализации фазы
        /// </summary>
        protected override void OnInitialize()
        {
            // Внешний контейнер инициализирует представление модели
            base.OnInitialize();

            // Инициализация провайдера сохранения объектов
            m_Provider = QUARATOR.Common.REnvironment.Current.SaveProviderPool.GetProvider();
        }

        /// <summary>
        /// Обработка закрытия фазы
        /// </summary>
        protected override void OnClose()
        {
            // Освобождение провайдера сохранения объектов
            var provider = System.Threading.Interlocked.Exchange(ref m_Provider, null);
            // Exchange takes the provider and nulls the field in one step, so a repeated OnClose
            // disposes it only once.
            if (provider != null)
            {
                provider.Dispose();
            }

            base.OnClose();
        }

        #endregion

        #region Свойства

        #region Загрузка данных в представление

        /// <summary>
        /// Коллекция с сообщениями монитора сообщений
        /// </summary>
        public ICollection ExternalMessageCollection
        {
            get
            {
                return ExternalMessageModelCollection;
            }
        }

        /// <summary>
        /// Коллекция с сообщениями монитора сообщений
        /// </summary>
        internal ExternalMessageModelCollection ExternalMessageModelCollection
        {
            // При первом обращении создаем коллекцию
            get
            {
                // Created on first access, so the bound property and AddTextToProtocol share one
                // instance.
                if (m_ExternalMessageModelCollection == null)
                {
                    m_ExternalMessageModelCollection = new ExternalMessageModelCollection();
                }
                return m_ExternalMessageModelCollection;
            }
        }

        #endregion Загрузка данных в представление

        #endregion Свойства

        #region Обработка событий

        /// <summary>
        //  Обработка событий
        /// </summary>
        /// <param name="objEvent">Объект события</param>
        protected override void OnEvent(QUARATOR.Core.Event.IEvent objEvent)
        {
            base.OnEvent(objEvent);

            // Проверяем тип события
            // если есть новые извещения
            if (objEvent.EventType == REventType.ProcessExternalSystemMessage)
            {
                // Each event object carries the ID of one message. The try/catch is per object, so
                // a bad ID does not stop the rest.
                foreach (QUARATOR.Core.Event.IEventObject objEventObject in objEvent.Objects)
                {
                    try
                    {
                        // STRF
                        Decimal dAimNumber = (Decimal)objEventObject.ObjectID;
                        // ObjectID must be a boxed decimal, or the cast throws and that object is
                        // skipped. ProcessMessage then runs on a thread-pool thread and nothing
                        // waits for it, so its protocol lines can appear before or after the
                        // notice line below.
                        ProcessMessageDelegate operation = new ProcessMessageDelegate(ProcessMessage);

                        // запуск в отдельном потоке
                        operation.BeginInvoke(dAimNumber, ar =>
                        {
                            try
                            {
                                operation.EndInvoke(ar);
                            }
                            catch (System.Exception ex)
                            {
                                // Формирование текстовой информации для монитора сообщений
                                AddTextToProtocol(String.Format("Ошибка обработки сообщения {0}: {1}",
                                                                   Convert.ToInt64(dAimNumber),
                                                                   ex.ToString()));
                            }
                        }, null);

                        // Формирование текстовой информации для монитора сообщений
                        AddTextToProtocol(String.Format("Получено извещение о поступлении нового сообщения: {0}", Convert.ToInt64(dAimNumber)));
                    }
                    catch (System.Exception)
                    {
                        // Внешний контейнер перехватывает искючения,
                        // поэтому обрабатываю искючения здесь
                    }
                }
            }
        }

        #endregion

        #region Методы для обработки извещений

        /// <summary>
        /// Processes one incoming message.
        /// </summary>
        private void ProcessMessage(decimal strf)
        {
            // Обработка одного сообщения

            // Обработчик сообщения из справочника или ПЛСКЛ процедура
            ITypicalOperation operation = null;
            // The flags chosen inside the claim transaction decide which path runs after the lock
            // is released: bank operation, PL/SQL processing, or nothing.
            bool isPlSql = false;
            QUARATOR.Common.IRSaveProvider provider = m_Provider;


            RExternalSystemRequest request = new RExternalSystemRequest();
            // The request is identified only by the message ID; StartHandling loads the rest,
            // including ExternalSystem and Name used in the log lines.
            request.ID = strf;

            // Признак того, что запись была взята на обработку в таблице STR_NumberF - O_STRF
            bool isHandling;

            // All threads share one provider, so the lock keeps one thread's BeginTransaction,
            // Commit and Rollback from interleaving with another's.
            lock (provider)
            {
                isHandling = false;

                // Открытие транзакции для захвата обращения на обработку
                provider.BeginTransaction(this.ScriptState);

                // The finally block commits only if isHandling is still true there. An exception
                // in this try clears isHandling, so the claim is rolled back.
                try
                {
                    // Вызов мегаметода для перевода сообщения в статус обработка начата и дальше при AutoMode = true начинается обработка сообщения
                    isHandling = request.StartHandling(true, provider);

                    // Для обработки PLSQL процедурой из справочника
                    if (isHandling)
                    {
                        // Формирование текстовой информации для монитора сообщений
                        AddTextToProtocol(String.Format("Обработка нового сообщения: Идентификатор = {0}, Система = {1}, Тип = {2}",
                                               Convert.ToInt64(strf),
                                               request.ExternalSystem.Name,
                                               request.Name));

                        // Проверяем есть ли операция обработки сообщений
                        RMessageHandler handler = request.GetHandler();
                        // A non-empty Handler name means stored-procedure processing through
                        // request.Process, not a bank operation.
                        if (!String.IsNullOrEmpty(handler.Handler))
                        {
                            // Служба централизованной обработки PLSQL в классе ReceiveMessagesProcessor из QUARATOR.Service.MessageProcessor
                            isPlSql = true;
                        }
                        else
                        {
                            // Обработкой сообщений занимается операция
                            operation = handler.OperationHandler;

                            // Если обработчик операция
                            // Если обработчик PL/SQL-процедура и не забит обработчик - ИД=0
                            if (operation != null && operation.ID != 0)
                            {
                                // Если операция является PL/SQL операцией
                                if (operation.IsPurePLSQLOperation)
                                {
                                    // A pure PL/SQL operation is not started as a bank operation;
                                    // it goes through the same request.Process path as a named
                                    // handler.
                                    operation = null;
                                    isPlSql = true;
                                }
                            }
                            else
                            {
                                // With no operation, or an operation with ID 0, the claim is
                                // rolled back, so the message stays unclaimed in the database.
                                isHandling = false;
                            }
                        }
                    }
                    else
                    {
                        // Формирование текстовой информации для монитора сообщений
                        AddTextToProtocol(String.Format("Сообщение не удалось захватить на обработку: Идентификатор = {0}, Система = {1}, Тип = {2}",
                                               Convert.ToInt64(strf),
                                               request.ExternalSystem.Name,
                                               request.Name));
                    }
                    
                }
                catch (Exception)
                {
                    // The exception is rethrown after the finally block has ended the transaction.
                    // The thread-pool caller does not wait for this method.
                    operation = null;
                    isPlSql = false;
                    isHandling = false;
                    throw;
                }
                finally
                {
                    // Завершение транзакции
                    if (isHandling)
                    {
                        // The claim is committed before any processing starts, so processing works
                        // on a message already marked as taken.
                        provider.Commit();
                    }
                    else
                    {
                        provider.Rollback();
                    }
                }
            }

            // Обработка внешним обработчиком
            if (operation != null && operation.ID != 0)
            {
                // Runs outside the lock and after the claim commit. WaitForCompletion blocks this
                // worker thread until the bank operation ends.
                IOperationEngineHelper operationEngineHelper = QUARATOR.Common.REnvironment.Current.OperationEngineHelper;
                // The bank operation receives the message ID under the parameter name "RequestID".
                INamedNullableValue requestId = (INamedNullableValue)new RNamedNullableValue("RequestID", new NumberWrapper(strf));
                RNamedNullableValueList operationParameters = new RNamedNullableValueList();
                operationParameters.Add(requestId);
                IBankOperation op = operationEngineHelper.StartBankOperation(operation, operationParameters, StartBankOperationOptions.WaitForCompletion);
                
                AddTextToProtocol(String.Format("Запущена операция {0} для обработки сообщения {1}", Convert.ToInt64(op.ID), 
                                                Convert.ToInt64(strf)));
            }
            else if (isPlSql)
            {
                // This second transaction is separate from the claim. A failure rolls back only
                // the processing, is logged rather than rethrown, and leaves the message claimed.
                lock (provider)
                {
                    // Открытие транзакции для захвата обращения на обработку
                    provider.BeginTransaction(this.ScriptState);

                    try
                    {
                        // Формирование текстовой информации для монитора сообщений
                        AddTextToProtocol(String.Format(
                                              "Запущен стандартный PL\\SQL обработчик для обработки сообщения {0}",
                                              Convert.ToInt64(strf)));
                        // Служба централизованной обработки PLSQL в классе ReceiveMessagesProcessor из QUARATOR.Service.MessageProcessor
                        request.Process(provider);

                        // Завершение транзакции
                        provider.Commit();
                    }
                    catch (Exception ex)
                    {
                        // Завершение транзакции
                        provider.Rollback();
                        // Формирование текстовой информации для монитора сообщений
                        AddTextToProtocol(String.Format("Ошибка обработки сообщения {0}: {1}",
                                                           Convert.ToInt64(strf),
                                                           ex.ToString()));
                    }
                }
            }
        }

        #region Вспомогательные методы для ProcessMessage

        // Делегат для заупска в отдельном потоке
        private delegate void ProcessMessageDelegate(decimal strf);

        #endregion

        #endregion Методы для обработки извещений

        #region Протокол событий

        #region Вспомогательные методы

        /// <summary>
        /// Добавление сообщении в протокол событий
        /// </summary>
        /// <param name="message">Текст сообщения</param>
        private void AddTextToProtocol(String message)
        {
            // The entry is stamped with the local time it is logged, which is the key the comparer
            // sorts on.
            ExternalMessageModel item = new ExternalMessageModel() { Name = message };
            // Дата получения = Текущая дата
            item.ReceivedDate = System.DateTime.Now;
            lock (SyncObject)
            {
                // Добавление информации в коллекцию протокола монитора сообщений
                this.ExternalMessageModelCollection.Insert(0, item);

                // Если кол-во записей более 300, то удаляем последнюю запись
                if (this.ExternalMessageModelCollection.Count > 300)
                {
                    // New entries go to index 0, so the last one is the oldest; the protocol never
                    // exceeds 300 entries.
                    this.ExternalMessageModelCollection.RemoveAt(this.ExternalMessageModelCollection.Count - 1);
                }
            }
        }
        #endregion

        #endregion

        #region Команды

        /// <summary>
        /// Exposes m_BackCommand with the caption "Назад". Executing it calls ProcessMessage
        /// directly on the calling thread, not through BeginInvoke.
        /// </summary>
        public ICommand TestCommand
        {
            get
            {
                if (this.m_BackCommand == null)
                {
                    this.m_BackCommand = new RDelegateCommand(ExecuteBackCommand, CanExecuteBackCommand);
                    this.m_BackCommand.Text = "Назад";
                }

                return this.m_BackCommand;
            }
        }

        /// <summary>
        /// Always enabled.
        /// </summary>
        private bool CanExecuteBackCommand(object param)
        {
            return true;
        }

        private void ExecuteBackCommand(object param)
        {
            if (this.CanExecuteBackCommand(param))
            {
                ProcessMessage(188671);
            }
        }

        /// <summary>
        /// Имитация контейнера
        /// Перевалидация команд
        /// </summary>
        protected override void ValidateCommands()
        {
            // Базовая реализация
            base.ValidateCommands();

            // Обновление команд
            if (this.m_BackCommand != null)
            {
                // Re-queries CanExecute for bound controls; the command exists only after
                // TestCommand has been read once.
                m_BackCommand.RaiseCanExecuteChanged();
            }
        }

        #endregion
    }
}
