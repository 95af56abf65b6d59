using QUARATOR.Common;
using QUARATOR.Protocol.Core;
using QUARATOR.Core;
using QUARATOR.Core.Extensions;
using System.Threading;
using System;
using System.Windows;
using QUARATOR.Collection.Builder.Service;
using System.Diagnostics;
using System.Data;
using QUARATOR.Collection.Builder;
using QUARATOR.Business.TypeManager.Report.Internal.Service;
namespace QUARATOR.Collection
{
    /// <summary>
    /// Процесс асинхронного передачи потока данных объекту коллекции
    /// </summary>
    internal class RCollectionFillingProcess : RDisposableObject
    {
        private CYDALIXCollection m_SQLCollection;
        /// <summary>
        /// Признак прерывания процесса асинхорнного заполнения коллекции
        /// </summary>
        private bool m_bStopped = false;
        /// <summary>
        /// Кеширующий провадер запросов информационной базы
        /// </summary>
        private IRSaveProvider m_Provider;
        /// <summary>
        /// Максимальное количество записей получаемых из базы при одном проходе (используется при асинхронном заполнении)
        /// </summary>
        private int m_nMaxRecordsFetchAtTime;
        /// <summary>
        /// SQL-запрос исользуемый для выборки данных
        /// </summary>
        private CydaLixQuery m_SqlQuery;
        /// <summary>
        /// Максимальное количество записей валоды таблицы (таблица, куда копируются данные загрузки) 
        /// </summary>
        private double m_nMaxRows;
        /// <summary>
        /// Таблица данных, куда происходит перенос потока
        /// </summary>
        private DataTable m_SourceTable;
        /// <summary>
        /// Поток в котором происходит выполнение заполения
        /// </summary>
        private Thread m_ExecutingThread;
        /// <summary>
        /// DataReader, через который идет поток данных из базы. Инициализация происходит в методе PrepareDataReader
        /// </summary>
        private IRDataReader m_DataReader = null;
        /// <summary>
        /// Состояние заполнения коллекции
        /// </summary>
        private RAsyncCollectionState m_State;
        /// <summary>
        /// DataAdapter в котором происходит фактическая инициализация DataReader-а, предоставляющего поток данных. Метод DataReader.Stop можно отменить
        /// именно через него. Инициализация происходит в методе PrepareDataReader
        /// </summary>
        private RDynamicSqlQueryDataAdapter m_DataReaderAdapter;
        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="sqlCollection">Коллекция для которой необходимо выполнить операцию асинхронного заполнения данными.</param>
        public RCollectionFillingProcess(CYDALIXCollection sqlCollection)
            : this(sqlCollection, null)
        {
        }
        public RCollectionFillingProcess(CYDALIXCollection sqlCollection, IRSaveProvider provider)
        {
            m_SQLCollection = sqlCollection;
            // Fetch size, query and row limit are copied once. Later changes on the collection do
            // not affect this process.
            m_nMaxRecordsFetchAtTime = sqlCollection.MaxRecordsFetchAtTime;
            m_SqlQuery = sqlCollection.SqlQuery;
            m_nMaxRows = sqlCollection.MaxRows;
            State = RAsyncCollectionState.Closed;

            m_Provider = provider;
            // The provider is disposed here only when this object obtained it itself. A provider
            // passed in stays with the caller.
            m_DisposeProvider = (provider == null);
        }
        /// <summary>
        /// Имя выборки данных. Используется для отладочного вывода
        /// </summary>
        private string Name
        {
            get
            {
                string sName = null;
                if (m_SQLCollection != null)
                    sName = m_SQLCollection.Name;
                // A blank collection name is shown as "<NoName>" in log messages.
                if (string.IsNullOrWhiteSpace(sName))
                    sName = "<NoName>";
                return sName;
            }
        }
        /// <summary>
        /// Проперти доступа к запросу на выборку данных
        /// </summary>
        public CydaLixQuery SqlQuery
        {
            get { return m_SqlQuery; }}
        /// <summary>
        /// Состояние заполнения данными
        /// </summary>
        internal RAsyncCollectionState State
        {
            get { return m_State; }
            private set { m_State = value; }
        }
        /// <summary>
        /// Проперти доступа к параметру максимального количества записей, получаемых из базы при одном проходе.
        /// </summary>
        public int MaxRecordsFetchAtTime
        {
            get
            {
                VerifyNotDisposed();

                return m_nMaxRecordsFetchAtTime;
            }
        }
        public double MaxRows
        {
            get
            {
                VerifyNotDisposed();

                return m_nMaxRows;
            }
        }
        /// <summary>
        /// Таблица данных в которую будет скопированы данные из выбранные из базы. Устанавливать свойство необходимо до начала вызова метода Execute. 
        /// </summary>
        private DataTable SourceTable
        {
            get
            {
                // The collection's table takes priority, and the local copy is used only once the
                // collection is detached.
                var sqlCollection = SQLCollection;
                if (sqlCollection != null)
                    return sqlCollection.SourceTable;
                return m_SourceTable;
            }
            set
            {
                // Both the local field and the collection get their own clones of the value. A
                // null value clears both.
                m_SourceTable = null;
                if (value !=null) {
                    m_SourceTable = value.Clone();
                }
                var sqlCollection = SQLCollection;
                if (sqlCollection != null)
                {
                    sqlCollection.SourceTable = null;
                    if (value != null)
                    {
                        sqlCollection.SourceTable = value.Clone();
                    }
                }
            }
        }
        /// <summary>
        /// Шаблонная схема результирующей таблицы
        /// </summary>
        private DataTable SсhemaTable
        {
            set
            {
                var sqlCollection = SQLCollection;
                if (sqlCollection!=null)
                {
                    sqlCollection.SetSchemaTable(value);
                }
            }
        }
        /// <summary>
        /// Подготовка данных: получение списка полей SELECT-запроса, и открытие DataReader-а
        /// </summary>
        private void PrepareDataReader(bool exec)
        {
            IRDataReader sourceReader = null;
            IRSaveProvider provider = m_Provider;
            if (exec) 
            {
                // Выполняем запрос на получение данных
                if (m_SQLCollection.Report !=null && (!m_SQLCollection.Report.IsEditMode))
                {
                    ReportLastExecutionDataAdapter adapter = new ReportLastExecutionDataAdapter(m_SQLCollection.Report.ID);
                    try
                    {
                        adapter.Execute(provider);
                    }
                    catch
                    {
                        // Обработка ошибки не требуется
                        // Некоторые отчеты имеют параметры запроса к базе
                        // в которых содержатся результаты другого отчета.
                        // Получить данные такого запроса из базы не реально
                    }
                }
                var adapterSql = new RDynamicSqlQueryDataAdapter(SqlQuery);
                m_DataReaderAdapter = adapterSql;
                sourceReader = adapterSql.ExecuteReader(provider);
                // A null reader means there is no query to run, and the fill fails before any
                // table is set.
                if (sourceReader == null)
                {
                    throw new InvalidOperationException("Отчет не содержит SQL-запрос на выборку данных");
                }
                m_DataReader = sourceReader;
                // The setter clones again, so the table that is filled never shares rows with the
                // reader's template table.
                SourceTable = sourceReader.EtalonDataTable.Clone();
                SсhemaTable = sourceReader.GetSchemaTable();

                // BeginLoadData applies to the table returned by the getter, which is the
                // collection's copy when a collection is attached.
                SourceTable.BeginLoadData();
            } else
            {
                var schemeAdapter = new RDynamicSqlQueryDataAdapter(SqlQuery);
                // In schema-only mode the reader is disposed at once and m_DataReader stays null,
                // so MoveNextInternal reads nothing.
                using (sourceReader = schemeAdapter.ExecuteReaderForShema(provider))
                {
                    SсhemaTable = sourceReader.GetSchemaTable();
                    SourceTable = sourceReader.EtalonDataTable;
                }
            }
        }
        /// <summary>
        /// Асинхронное вытаскивает часть записей из базы и передает в таблицу данных.
        /// </summary>
        /// <param name="callback">Метод обратного вызова</param>
        public void AsyncMoveNext(AsyncCallback callback)
        {
            Action act = MoveNext;
            // The delegate runs on a thread-pool thread, and this instance is passed as the
            // AsyncState seen by the callback.
            act.BeginInvoke(callback, this);
        }
        /// <summary>
        /// Асинхронное вытаскивает все записи из базы и передает их в таблицу данных.
        /// </summary>
        /// <param name="callback">Метод обратного вызова</param>
        public void AsyncMoveToEnd(AsyncCallback callback)
        {
            Action act = MoveToEnd;
            act.BeginInvoke(callback, this);
        }
        /// <summary>
        /// Вытаскивает следующие несколько записей из базы и передает их в таблицу данных.
        /// </summary>
        public void MoveNext()
        {
            if (this.State == RAsyncCollectionState.InProcess)
            {
                RProtocolManager.Current.PutMessage(
                    RProtocolMessageTypes.info,
                    String.Format("SQLCollection, {0}: Получить следующие {1} записей", Name, MaxRecordsFetchAtTime)
                    );
                MoveNextInternal(MaxRecordsFetchAtTime);
            }
        }
        /// <summary>
        /// Вытаскивает все записи из базы и передает их в таблицу данных.
        /// </summary>
        public void MoveToEnd()
        {
            if (this.State == RAsyncCollectionState.InProcess)
            {
                RProtocolManager.Current.PutMessage(
                    RProtocolMessageTypes.info,
                    String.Format("SQLCollection, {0}: Извлечь данные полностью", Name)
                    );
                MoveNextInternal(0);
            }
        }
        /// <summary>
        /// Вытаскивает записи из базы и передает их в таблицу данных.
        /// </summary>
        /// <param name="maxRecordsFetchAtTime">
        /// Максимальное количество записей, вытаскиваемое из базы.
        /// Значение 0 и меньше означает выборку всех оставшихся записей.
        /// </param>
        /// <returns>Возвращает количество вытащенных из базы записей</returns>
        private int MoveNextInternal(int maxRecordsFetchAtTime)
        {
            int nRecords = 0;
            // Zero or a negative value means read everything that is left.
            if (maxRecordsFetchAtTime <= 0)
                maxRecordsFetchAtTime = int.MaxValue;
            lock (SyncObject)
            {
                IRDataReader rDataReader = m_DataReader;
                if (rDataReader != null)
                {
                    bool bAbortFlag = false;

                    // Считываем данные
                    DataTable tbl = this.SourceTable;
                    
                    object[] rObjects = new object[tbl.Columns.Count];
                    
                    // A NaN MaxRows means there is no row limit.
                    bool bChechMaxRows = (!(double.IsNaN(MaxRows)));
                    DataRowCollection drCollection = tbl.Rows;
                    while (!bAbortFlag && rDataReader.Read())
                    {
                        nRecords++;
                        // Logs progress on every multiple of 10000 rows counted in this call
                        // (10000, 20000, ...). IEEERemainder is exactly 0 only for those
                        // multiples, and the first test skips the rows before the first 10000.
                        if (nRecords >= 10000 && Math.IEEERemainder(nRecords, 10000) == 0)
                        {
                            RProtocolManager.Current.PutMessage(
                                RProtocolMessageTypes.info,
                                String.Format("SQLCollection, {0}: Получено {1} записей ...", Name, nRecords)
                                );
                        }
                        rDataReader.GetValues(rObjects);
                        drCollection.Add(rObjects);
                        // The stop flag is read once per row, so a stop requested on the
                        // dispatcher thread ends the loop after the current row is added.
                        bAbortFlag = m_bStopped;
                        // The limit is checked against the table's total row count, not nRecords,
                        // so rows loaded by earlier chunks count toward MaxRows. Setting
                        // m_bStopped also makes every later call end in Answered.
                        if (bChechMaxRows && drCollection.Count >= MaxRows)
                        {
                            // Принудительно заканчиваем работу
                            // запись дальше не пойдет. Можно было сделать условия
                            // цикла, но если получилось, то сделано так...
                            bAbortFlag = true;
                            m_bStopped = true;
                        }
                        if (nRecords >= maxRecordsFetchAtTime)
                            bAbortFlag = true;
                    }
                    // Ends the bulk-load mode started by BeginLoadData in PrepareDataReader for
                    // the rows added so far.
                    if (tbl!=null && nRecords <= maxRecordsFetchAtTime)
                    {
                        tbl.EndLoadData();
                        tbl.TrimCapacityOnRows();
                    }

                    // Answered ends the fill. MoveNext and MoveToEnd do nothing unless the state
                    // is InProcess, and only this line sets InProcess, when the reader still has
                    // rows.
                    if (rDataReader.IsClosed || m_bStopped)
                    {
                        State = RAsyncCollectionState.Answered;
                    }
                    else
                    {
                        State = rDataReader.IsEOF ? RAsyncCollectionState.Answered : RAsyncCollectionState.InProcess;
                    }
                }
            }
            return nRecords;
        }
        /// <summary>
        /// Выполнить заполнение таблицы данных в текущем потоке
        /// </summary>
        public void Execute(bool exec)
        {
            // Only one Execute may run per instance. The field also tells Stop whether a fill is
            // in progress.
            if (m_ExecutingThread != null)
                throw new InvalidOperationException();

            m_ExecutingThread = Thread.CurrentThread;

            State = RAsyncCollectionState.InWork;

            Stopwatch sw = null;
            bool abortingWasHappened = false;
            bool abortingFromMainThread = false;
            int maxRecordsFetchAtTime = 0;
            bool isPiece = false;
            // Used only to label the thread in the timing log.
            bool isBackground = Thread.CurrentThread.IsBackground && Thread.CurrentThread.IsThreadPoolThread ||
                Thread.CurrentThread.Priority != ThreadPriority.Normal;

            try
            {
                try
                {
                    if (m_Provider == null)
                    {
                        // A provider from the pool is disposed with this object, because
                        // m_DisposeProvider was set when no provider was passed in.
                        m_Provider = REnvironment.Current.SaveProviderPool.GetProvider();
                    }
                    sw = new Stopwatch();
                    sw.Start();
                    try
                    {
                        // The stop flag is checked before and after preparing the reader, so a
                        // stop that arrives during the query ends as Answered without reading
                        // rows.
                        abortingWasHappened = m_bStopped;
                        if (!abortingWasHappened)
                        {
                            PrepareDataReader(exec);
                        }
                        abortingWasHappened = m_bStopped;
                        // With exec false only the schema is loaded, so the fill is complete at
                        // once.
                        if (abortingWasHappened == true || exec == false)
                        {
                            State = RAsyncCollectionState.Answered;
                        }
                        else if (!abortingWasHappened)
                        {
                            if (exec)
                            {
                                // A positive fetch size means only the first chunk is read here.
                                // The rest comes through MoveNext or MoveToEnd. The returned count
                                // is kept for the timing log.
                                isPiece = MaxRecordsFetchAtTime > 0;
                                maxRecordsFetchAtTime = MoveNextInternal(MaxRecordsFetchAtTime);
                            }
                        }
                    }
                    catch (ThreadAbortException)
                    {
                        abortingWasHappened = true;
                        abortingFromMainThread = true;

                        // ResetAbort stops the abort from being raised again at the end of this
                        // catch. The thread then goes on into the finally block, which clears
                        // m_ExecutingThread.
                        Thread.ResetAbort();
                        REnvironment.Current.Protocol.PutMessage(
                            RProtocolMessageTypes.info,
                            String.Format("CYDALIXCollection, {0}: Поток выборки данных прерван", Name)
                            );
                    }
                }
                catch (ThreadAbortException)
                {
                    abortingWasHappened = true;
                    abortingFromMainThread = true;

                    Thread.ResetAbort();
                    REnvironment.Current.Protocol.PutMessage(
                        RProtocolMessageTypes.info,
                        String.Format("CYDALIXCollection, {0}: Поток выборки данных прерван", Name)
                        );
                }
            }
            finally
            {
                try
                {
                    sw.Stop();
                    if (!abortingFromMainThread)
                    {
                        TimeSpan elapsed = sw.Elapsed;
                        // отчет
                        if (isPiece)
                        {
                            REnvironment.Current.Protocol.PutMessage(
                            RProtocolMessageTypes.info,
                            String.Format("CYDALIXCollection, {0}: Частичное заполнение коллекции из {1} записей произошло в {2} потоке за {3}", Name, maxRecordsFetchAtTime, isBackground ? "фоновом" : "основном", elapsed)
                            );
                        }
                        else
                        {
                            REnvironment.Current.Protocol.PutMessage(
                            RProtocolMessageTypes.info,
                            String.Format("CYDALIXCollection, {0}: Заполнение коллекции из {1} записей произошло в {2} потоке за {3}", Name, maxRecordsFetchAtTime, isBackground ? "фоновом" : "основном", elapsed)
                            );
                        }
                    }
                }
                catch (ThreadAbortException)
                {
                    // An abort during logging is swallowed too, so the inner finally still
                    // releases the wait in StopInternal.
                    Thread.ResetAbort();
                }
                finally
                {
                    // Clearing this lets a new Execute start and ends the wait loop in
                    // StopInternal.
                    m_ExecutingThread = null;
                }
            }
        }
        /// <summary>
        /// Прерывает работу асинхронного процесса
        /// </summary>
        private void StopInternal()
        {
            Thread thread = m_ExecutingThread;
            if (thread != null && thread.IsAlive)
            {
                RDynamicSqlQueryDataAdapter dataReaderAdapter = m_DataReaderAdapter;
                // Stops the adapter first, so a query that is still running can end before the
                // thread is aborted or flagged.
                if (dataReaderAdapter != null)
                    dataReaderAdapter.Stop();
                // The dispatcher thread is never aborted. There the stop is only signalled through
                // m_bStopped, which the read loop checks after each row.
                if (!Equals(System.Windows.Application.Current.Dispatcher.Thread, thread))
                {
                    thread.Abort();
                }
                else
                    m_bStopped = true;

                // Waits until the finally block of Execute clears m_ExecutingThread, so the fill
                // has fully ended when this returns.
                while (m_ExecutingThread != null)
                {
                    Thread.Sleep(10);
                }
            }
        }
        /// <summary>
        /// Прерывание работы поточной операции
        /// </summary>
        public void Stop()
        {
            var thread = m_ExecutingThread;
            if (thread != null && thread.IsAlive)
            {
                // StopInternal runs on a pool thread. On the dispatcher thread this wait calls
                // DoEvents every 10 ms instead of blocking outright.
                Action act = this.StopInternal;
                IAsyncResult async = act.BeginInvoke(null, null);

                while (!async.IsCompleted)
                {
                    if (Equals(Thread.CurrentThread, System.Windows.Application.Current.Dispatcher.Thread))
                        System.Windows.Application.Current.Dispatcher.DoEvents();

                    Thread.Sleep(10);
                }
            }
            else
                m_bStopped = true;
        }

        private bool m_DisposeProvider;
        private CYDALIXCollection SQLCollection
        {
            get
            {
                return m_SQLCollection;
            }
        }
        /// <summary>
        /// Освобождение выделенных ресурсов
        /// </summary>
        protected override void Disposing(bool bDirectlyDispose)
        {
            if (bDirectlyDispose)
            {
                // The running fill is stopped first, so the reader and provider are not released
                // under an active read.
                Stop();
                m_SQLCollection = null;
                m_DataReaderAdapter = null;
                // Interlocked.Exchange ensures that each reader and provider is disposed at most
                // once, even if Disposing runs twice.
                IRDataReader toDisposeIR = Interlocked.Exchange(ref m_DataReader, null);
                if (toDisposeIR != null)
                    toDisposeIR.Dispose();
                IRSaveProvider toDisposeP = Interlocked.Exchange(ref m_Provider, null);
                if (toDisposeP != null && m_DisposeProvider == true)
                    toDisposeP.Dispose();
                m_SourceTable = null;
                m_SqlQuery = null;
            }
            base.Disposing(bDirectlyDispose);
        }
    }
}
