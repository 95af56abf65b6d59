using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using QUARATOR.Business.Card;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Protocol.Core;

namespace QUARATOR.Business.SmartCard
{
    /// <summary>
    /// Watches the PC/SC readers and ties insert and remove events to a single bound reader.
    /// GetSmartcardParams then reads from that reader.
    /// </summary>
    public class RSmartCardReader : ObservableObject, ISmartcardReader
    {
        #region Конструкторы

        public RSmartCardReader()
        {
        }
        #endregion

        List<string> objReadersList;
        /// <summary>
        /// Доступные считки карт
        /// </summary>
        public List<string> ReadersList
        {
            // Built once, on first read. The list object is assigned before the native call, so if
            // listing fails the next read returns the empty list without retrying.
            get
            {
                // Получение считки для работы со смарт - Если ранее не получали.
                if (objReadersList == null)
                {
                    // EstablishContext throws if no context can be opened. The first ListReaders
                    // call only asks for the size; the second fills a buffer of that many
                    // characters.
                    objReadersList = new List<string>();
                    // Устанавливает связь с считтывающим устройством
                    EstablishContext();
                    // Определяет длину буфера, необходимую для коллекции считок, доступных для считывания карт
                    int nCount = GetReaderListBufferSize();
                    // Объявляем результирующий код выполнения командвы системе для контроля ошибок.
                    SmartcardErrorCode code;
                    // Определяем строку длиной равной нулю.
                    string sEmpty = new string('\0', nCount);
                    // Получает коллекцию считывающих устройств, доступных для дальнейшего считывания карт
                    code = (SmartcardErrorCode)RSmartCardReaderNativeMethods.ListReaders(Context, null, sEmpty, ref nCount);
                    // Проверяем, если выполнение команды не содержит ошибок.
                    if (code == 0)
                    {
                        // The buffer is a multi-string: each name ends with '\0', and an extra
                        // '\0' ends the list. Splitting on '\0' and skipping empty pieces turns
                        // "R1\0R2\0\0" into "R1" and "R2".
                        string readerName = string.Empty;
                        // Обходим результатирующий буфер
                        for (int i = 0; i <= sEmpty.Length - 1; i++)
                        {
                            if (sEmpty[i] == 0)
                            {
                                if (readerName.Length > 0)
                                {
                                    // Если считано имя считки, то добавляем в список.
                                    objReadersList.Add(readerName);
                                    readerName = string.Empty;
                                }
                            }
                            else
                            {
                                // Добавляем значение считанного символа.
                                readerName += new string(sEmpty[i], 1);
                            }
                        }
                    }
                    else
                    {
                        throw new RGeneralException("Не удалось получить список считок, подключенных к компьютеру. Код ошибки: " + code);
                    }
                }
                // Возвращаем результат.
                return objReadersList;
            }
            // Clearing the state array forces it to be rebuilt from the new list on the next read.
            protected set
            {
                objReadersList = value;
                // Сбрасываем список состояний считывающих устройств.
                ReadersState = null;

                NotifyPropertyChanged(() => ReadersList);
            }
        }

        // Объявляем в классе - список состояний считывающих устройств.
        private ReaderState[] objReadersState;

        /// <summary>
        /// Получает состояние карты в считывающем устройстве.
        /// </summary>
        private ReaderState[] ReadersState
        {
            // One entry per reader, in list order, with only the name filled in. Other fields keep
            // their defaults, so CurrentState starts at 0 and the first GetStatusChange reports
            // every reader's actual state.
            get
            {
                // Если в объекте - список состояний считывающих устройств не заполнен.
                if (objReadersState == null)
                {
                    // Инициализируем список состояний считывающих устройств.
                    objReadersState = new ReaderState[ReadersList.Count];
                    // Обходим список считывающих устройств.
                    for (int i = 0; i <= ReadersList.Count - 1; i++)
                    {
                        //Заполняем состояние считывающего устройства.
                        objReadersState[i].Reader = ReadersList[i];
                    }
                }
                // Возвращаем состояние устройства.
                return objReadersState;
            }
            set
            {
                objReadersState = value;
            }
        }

        // Объявляем в классе - состояние считывающего устройства и карты в нем.
        private ReaderSmartcardState objState;

        /// <summary>
        /// Состояние считывающего устройства и карты в нем.
        /// </summary>
        public ReaderSmartcardState State
        {
            get
            {
                return objState;
            }
            // Notifies only on a real change, so setting the same value again raises nothing.
            set
            {
                if (objState != value)
                {
                    objState = value;
                    NotifyPropertyChanged(() => State);
                }
            }
        }


        /// <summary>
        /// Подключенная к системе считка смарт-карт.
        /// </summary>
        private ReaderState ReaderState
        {
            get
            {
                return objReaderState;
            }
            set
            {
                objReaderState = value;
            }
        }

        #region Основные функции 


        /// <summary>
        /// Выполняет системные команды для чтения пользовательских параметров карты
        /// </summary>
        /// <returns>Список параметров карты, прочитанных с карты</returns>
        /// Чтение карт по PCSC протоколу
        public List<IReadedSmartcardParams> GetSmartcardParams()
        {
            // Инициализируем результат.
            var results = new List<IReadedSmartcardParams>();

            // Returns an empty list unless a card is present and the context is open.
            if (State == ReaderSmartcardState.Inserted && HasContext)
            {
                List<RReaderCommand> commands = GetReaderCommands();

                uint pref = 1;
                SmartcardContextSafeHandle sh = new SmartcardContextSafeHandle();

                // CardConnect writes the active protocol here. The mask 3 passed to it allows both
                // T=0 (1) and T=1 (2).
                IntPtr ptrDWPREF = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(pref));

                // Протоколы T0 и T1
                uint code = RSmartCardReaderNativeMethods.CardConnect(Context, ReaderState.Reader, (uint)SHARE.Shared, 3, ref sh, ptrDWPREF);
                if (code != 0)
                {
                    // Устанавливаем текст исключения
                    string sMessage = "SCardConnect error: " + code;
                    throw new RGeneralException(sMessage);
                }
                else
                {
                    //Выполняем команды для получения параметров карты

                    foreach (var command in commands)
                    {
                        SCard_IO_Request so = command.RequestProtocol;

                        // 258 bytes hold the largest short answer: 256 data bytes plus the status
                        // bytes SW1 and SW2. rLen returns the length actually received, but the
                        // result keeps the whole buffer.
                        RReadedCardParams resultParam = new RReadedCardParams(command.ShortName, new byte[258]);
                        uint rLen = (uint)resultParam.NativeResponse.Length;
                        // The same request is passed as both send and receive protocol
                        // information. Any failing command throws and stops the commands after it.
                        code = RSmartCardReaderNativeMethods.CardTransmit(sh, ref so, command.Command, (uint)command.Command.Length, ref so, resultParam.NativeResponse, out rLen);
                        if (code != 0)
                        {
                            string sMessage = "Карта не поддерживает команду " + command.Name + ". Код ошибки: " + code;
                            throw new RGeneralException(sMessage);
                        }

                        results.Add(resultParam);
                    }

                    // Disposition 0 leaves the card as it is in the reader.
                    code = RSmartCardReaderNativeMethods.CardDisconnect(sh, 0);
                    if (code != 0)
                    {
                        // Устанавливаем текст исключения
                        string sMessage = "SCardDisconnect error: " + code;
                        throw new RGeneralException(sMessage);
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Слушатель событий считывающих карт - опрашивает считку на предмет появления или удаления
        /// карты из считки, если появилась - определяет время жизни, для дальнейшего считывания. 
        /// Как только срок жизни истекает - считывание прекращается.
        /// </summary>
        /// Метод вызывается из фонового работника - событие DoWork.
        /// <param name="sender">Объект-отправитель фонового работника.</param>
        /// <param name="e">Параметры обработчика события DoWork.</param>
        public void WaitingChangeStatus(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            //Регистрируем фоновую работу.
            System.ComponentModel.BackgroundWorker worker = sender as System.ComponentModel.BackgroundWorker;
            // Пока не отменили фоновую работу.
            while (!worker.CancellationPending)
            {
                // Объявляем результирующий код выполнения команды считки.
                SmartcardErrorCode code;
                // Захватим поток монитора для объекта в текущем потоке. используется для синхронизации, в том числе для списка считок, доступных для использования.
                lock (this)
                {
                    // Проверяем наличие открытого соединения с картоприемником.
                    if (!HasContext)
                    {
                        // Выходим из всех циклов.
                        break;
                    }
                    // Определяем код выполнения команды считывания ответа картоприемника - если не приходит во временной интервал 1000 миллисекунд - определяем как Timeout.
                    code = (SmartcardErrorCode)RSmartCardReaderNativeMethods.GetStatusChange(Context, 1000, ReadersState, ReadersState.Count());
                }


                // An error waits one polling interval, so the call is not repeated at once.
                if (code != SmartcardErrorCode.Success && code != SmartcardErrorCode.Timeout)
                {
                    System.Threading.Thread.Sleep(1000);
                }

                // Only a successful wait reports changed readers.
                if (code == SmartcardErrorCode.Success)
                {
                    // Проверяем каждый статсу устройства для считывания карт.
                    for (int i = 0; i <= ReadersState.Count() - 1; i++)
                    {
                        // Проверяем изменения состояния считывающего устройства.
                        if ((ReadersState[i].EventState & CardState.Changed) == CardState.Changed)
                        {
                            // Определяем текущее состояние устройства - пока устройство отсутсвует в системе.
                            ReaderSmartcardState currentState;
                            // Only transitions count. Presented needs Present now and not before;
                            // Missing needs Empty now and not before. Anything else, such as a
                            // card becoming in use, is Unknown and changes nothing.
                            if ((ReadersState[i].EventState & CardState.Present) == CardState.Present
                                && (ReadersState[i].CurrentState & CardState.Present) != CardState.Present)
                            {
                                // Если присутсвует карта в считывающем устройстве - то состояние устройства - Карта присутствует.
                                currentState = ReaderSmartcardState.Inserted;
                            }
                            else if ((ReadersState[i].EventState & CardState.Empty) == CardState.Empty
                                && (ReadersState[i].CurrentState & CardState.Empty) != CardState.Empty)
                            {

                                // Если отсутсвует карта в считывающем устройстве - то состояние устройства - Карта отсутствует.
                                currentState = ReaderSmartcardState.Ejected;
                            }
                            else
                            {
                                // Иначе состояние считывающего устройства в покое.
                                currentState = ReaderSmartcardState.None;
                            }

                            REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.Information, "Before set. Reader=" + ReadersState[i].Reader + ", CardState=" + currentState);
                            
                            // CurrentState 0 means the reader has not reported yet, as on the
                            // first pass after the state array is built. That first report is only
                            // recorded below, so a card already in a reader at start-up does not
                            // raise Presented.
                            if ((currentState != ReaderSmartcardState.None) && ((int)(ReadersState[i].CurrentState) != 0))
                            {
                                // Events are bound to one reader. They are accepted when no reader
                                // is bound yet, when they come from the bound reader, or when they
                                // are an insertion in any reader, which rebinds. Removals from
                                // other readers are ignored.
                                if (string.IsNullOrEmpty(ReaderState.Reader) || ReaderState.Reader == ReadersState[i].Reader || currentState == ReaderSmartcardState.Inserted)
                                {
                                    // 15:38 17.01.2011 SP3 Сообщение от поставщика оборудования: Одновременно к ПК подключается несколько считывающих устройств. 
                                    // Первоначально карта распознается, но после извлечения карты спустя 15 сек. карта снова становится «подключенной». 
                                    // Если карта остается подключенной более 20 сек, далее процесс считывания/извлечения повторяется. 
                                    // Если в этот момент подключить к ПК флэшку, то она моментально становится доступной для распознавания в ОС.
                                    // Решение: связываем события только для одной считки - выбранной первой.
                                    switch (currentState)
                                    {
                                        // В случае если картоприемник карту выпустил - отсылаем информацию в Protocol и устанавливаем переменную состояния в - Карта выпущена.
                                        case ReaderSmartcardState.Inserted:
                                            REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.Information, "Inserted. OldReader=" + ReaderState.Reader + ", NewReqder=" + ReadersState[i].Reader);
                                            // The reader is bound before State changes, so a
                                            // listener that reacts to Presented by calling
                                            // GetSmartcardParams connects to this reader.
                                            ReaderState = ReadersState[i];
                                            State = currentState;
                                            break;
                                        // В случае если картоприемник карту забрал - отсылаем информацию в Protocol и устанавливаем переменную состояния в - Карта отсутствует.
                                        case ReaderSmartcardState.Ejected:
                                            REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.Information, "Ejected. OldReader=" + ReaderState.Reader);
                                            State = currentState;
                                            // Unbinding lets the next insertion or removal from
                                            // any reader be accepted.
                                            ReaderState = new ReaderState();
                                            break;
                                    }
                                }
                            }
                            // Acknowledges the reported state. Without it, the next
                            // GetStatusChange would return at once with the same change.
                            ReadersState[i].CurrentState = ReadersState[i].EventState;
                        }
                    }
                    REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.Information, "After set. Reader=" + ReaderState.Reader + ", State=" + State);
                }
            }
        }

        #endregion

        #region Вспомогательные функции 

        /// <summary>
        /// Определяет список команд - для считывания информации с карты.
        /// </summary>
        /// <returns>Список команд - для считывания информации с карты.</returns>
        /// Чтение карт по PCSC протоколу
        private List<RReaderCommand> GetReaderCommands()
        {
            // Объявляем результирующий список команд.
            List<RReaderCommand> resultCommands = new List<RReaderCommand>();


            // Only the UID is read. FF CA 00 00 00 is the PC/SC Get Data command: P1 = 00 selects
            // the UID, and Le = 00 asks for all of its bytes.
            SCard_IO_Request objIoReq;
            objIoReq = new SCard_IO_Request();
            objIoReq.m_dwProtocol = 0;// т.к. первоначально не известно какой протокол будет использоватся - ставим 0
            objIoReq.m_cbPciLength = (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(SCard_IO_Request));  // длина структуры
            // добавляем в результирующий список
            resultCommands.Add(new RReaderCommand("UID", "Уникальный идентификатор карты",
                                // для 103 PC карт код для получения UID
                                new byte[] { 0xFF, 0xCA, 0, 0, 0 }, objIoReq));

            // Возвращаем результат.
            return resultCommands;
        }
        #endregion

        /// <summary>
        /// Определяет, для достаточно ли большой буфер - чтобы в него "влезали" коллекции считок, доступных для считывания карт в компьютере.
        /// </summary>
        /// <returns>Размер буфера</returns>
        private int GetReaderListBufferSize()
        {
            // Начинам с нулевого размера.
            int nReadersBF = 0;
            // Если есть открытые соединенения с картоприемниками.
            if (HasContext)
            {
                // Пробуем получить размер буфера, который необходим для размещения в нем всех считок, 
                // подключенных к компьютеру, и доступных для считывания карт.
                RSmartCardReaderNativeMethods.ListReaders(Context, null, null, ref nReadersBF);
            }
            // Возвращаем результат.
            return nReadersBF;
        }

        /// <summary>
        /// Opens a system-scope context only when no valid one is held. It writes into objContext
        /// directly and throws with the error code on failure.
        /// </summary>
        private void EstablishContext()
        {
            // Если отсутсвует связь - с картоприемниками - устанавливаем связь
            if (!HasContext)
            {
                SmartcardErrorCode code; //Объявляем результирующий код выполнения команды - установки связи с картоприемниками
                code = (SmartcardErrorCode)RSmartCardReaderNativeMethods.EstablishContext(ScopeOption.System, IntPtr.Zero, IntPtr.Zero, ref objContext);
                if (code != 0)
                {
                    // Генерируем исключение с псевдонимами ошибок - если была анормальная завершение команлы
                    throw new RGeneralException("Не удалось подключиться к считке. Код ошибки: " + code);
                }
            }
        }

        /// <summary>
        /// Dropping the handle makes the next Context read create an empty one, so HasContext stays
        /// false until EstablishContext runs again. Setting ReadersList to null also clears the
        /// state array.
        /// </summary>
        private void ReleaseContext()
        {
            // Если любое подключение было открыто - обнуляем.
            if (HasContext)
            {
                Context = null;
                ReadersList = null;
                ReadersState = null;
            }
        }

        /// <summary>
        /// Объявляем в классе объект контекста для связи с картоприемниками
        /// </summary>
        private SmartcardContextSafeHandle Context
        {
            // Never returns null; a new handle is invalid until EstablishContext fills it.
            get
            {
                // Если в объекте контекста ничего нет - создаем пустышку и заполняем объект контекста для связи с картоприемниками
                if (objContext == null)
                {
                    objContext = new SmartcardContextSafeHandle();
                }
                // Возвращаем контекст.
                return objContext;
            }
            set
            {
                objContext = value;
            }
        }

        /// <summary>
        /// Свойство для проверки наличия соединения с картоприемниками с картой (со списоком системных считок)
        /// </summary>
        private bool HasContext
        {
            get
            {
                // Проверяем - если соединение - не указывает на правильный указатель ( handle ) - значит нет связи - в ином случае - есть.
                return !Context.IsInvalid;
            }
        }

        // Объявляем в классе - объект конекст, который связывает с картоприемниками
        private SmartcardContextSafeHandle objContext;

        // Объявляем в классе - подключенная считка.
        private ReaderState objReaderState;
    }
}
