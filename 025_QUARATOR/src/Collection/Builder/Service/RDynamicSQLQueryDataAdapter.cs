/*
 * Runs a dynamic SQL query, built as a list of commands, against a save provider and returns a
 * reader for its first SELECT. Statements before that SELECT run as DML while this call holds a
 * Monitor lock on the provider, inside a transaction opened here if none is active. Statements
 * after the SELECT wait for OnFetchCompleted, which commits and runs them once the reader finishes
 * fetching. The fields for the last command index, the commit flag, the stored reader and the
 * current command link InternalExecuteReader to OnFetchCompleted and Stop, and each run overwrites
 * what the previous one left.
 */
using System;
using System.Linq;
using System.Threading;
using QUARATOR.Common;
using QUARATOR.Common.Core;
using QUARATOR.Common.OperationEngine;
using QUARATOR.Core;
using QUARATOR.Core.Extensions;
using System.Data;

namespace QUARATOR.Collection.Builder.Service
{
    /// <summary>
    /// Implement SqlQuery call
    /// </summary>
    public class RDynamicSqlQueryDataAdapter : RBaseCollectionServiceAdapter
    {
        /// <summary>
        /// Sql запрос
        /// </summary>
        private CydaLixQuery m_SQLQuery;

        /// <summary>
        /// Индекс последней выполненной команды
        /// </summary>
        private Int32 m_nLastCommandIndex;

        /// <summary>
        /// Было открытие транзакции
        /// </summary>
        private bool m_CommitTransaction;

        /// <summary>
        /// Текущий читатель данных
        /// </summary>
        private IRDataReader m_DataReader;
        /// <summary>
        /// Ссылка на текущую команду, необходимо для остановки команд, выполняемых на отдельном потоке
        /// </summary>
        private IRCommandProvider m_CurrentCommand;
        /// <summary>
        /// Связанная с этим адаптером коллекция комманд
        /// </summary>
        private RBaseCommandCollection m_CommandCollection;

        /// <summary>
        /// Получить саязанною с этим адаптерм коллекцию комманд.
        /// Необходимо при реализации отладчика для сбора текстов всех
        /// запросов
        /// </summary>
        internal RBaseCommandCollection CommandCollection 
        {
            get 
            { 
                // Null until the first execution; each InternalExecuteReader call replaces it with
                // a newly built collection.
                return m_CommandCollection; 
            }

        }

        /// <summary>
        /// Создать адаптер
        /// </summary>
        /// <param name="sqlQuery">sql-запрос на основе которого будет строится коллекция</param>
        public RDynamicSqlQueryDataAdapter(CydaLixQuery sqlQuery)
        {
            // Assigned through the SqlQuery setter, so a null query throws ArgumentNullException;
            // the parameterless constructor leaves the query null, so it must be set before any
            // execute call.
            SqlQuery = sqlQuery;
        }

        /// <summary>
        /// Создать адаптер
        /// </summary>
        /// <param name="sqlQueryExpression">sql-запрос, выражение, на основе которого будет строится коллекция</param>
        public RDynamicSqlQueryDataAdapter(RExpression sqlQueryExpression)
            : this(new CydaLixQuery(sqlQueryExpression))
        {
        }

        /// <summary>
        /// Создать адаптер
        /// </summary>
        public RDynamicSqlQueryDataAdapter()
        {
        }

        /// <summary>
        /// Sql запрос
        /// </summary>
        public CydaLixQuery SqlQuery
        {
            get { return m_SQLQuery; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException();

                m_SQLQuery = value;
            }
        }

        /// <summary>
        /// Получить данные через DataReader
        /// </summary>
        /// <param name="provider">Provider</param>
        /// <returns>IRDataReader</returns>
        public override IRDataReader GetDataReader(IRSaveProvider provider)
        {
            // Performs the same full execution as ExecuteReader, with the default command
            // behavior.
            return ExecuteReader(provider);
        }

        /// <summary>
        /// Выполнить
        /// </summary>
        /// <param name="provider">IRSaveProvider</param>
        /// <returns>IRDataReader</returns>
        public override IRDataReader ExecuteReader(IRSaveProvider provider)
        {
            return this.InternalExecuteReader(provider, CommandBehavior.Default);
        }

        private IRDataReader InternalExecuteReader(IRSaveProvider provider, CommandBehavior commandBehavior)
        {
            bool hasSelectLastStatement = false;

            bool hasExclusiveSaveProviderAccess = false;
            // Reset so that a commit flag left over from a previous run on this instance is not
            // acted on.
            m_CommitTransaction = false;
            IRDataReader dataReader = null;

            // Build receives false for schema-only reads and true otherwise, so the two modes can
            // produce different command lists.
            m_CommandCollection = SqlQuery.Build(CommandBehavior.SchemaOnly != commandBehavior);
                
            if (m_CommandCollection.Count == 0)
                throw new Exception("Пустой SQL-запрос");

            RBaseCommand currentCommandScript = null;

            try
            {
                for (int i = 0; i < m_CommandCollection.Count; i++)
                {
                    try
                    {
                        // Each iteration disposes the previous command before obtaining a new one
                        // from the provider.
                        if (m_CurrentCommand != null)
                            m_CurrentCommand.Dispose();

                        // OnFetchCompleted resumes from the command after this index.
                        m_nLastCommandIndex = i;
                        currentCommandScript = m_CommandCollection[i];

                        // For commands [DML, DML, SELECT, DML], indexes 0 and 1 run as DML in a
                        // transaction, index 2 opens the reader, and index 3 runs later in
                        // OnFetchCompleted.
                        if (currentCommandScript.SpecialType == RCommandSpecialType.Select)
                        {
                            hasSelectLastStatement = true;

                            m_CurrentCommand = provider.GetCommand();
                            dataReader = m_CurrentCommand.ExecuteReader(currentCommandScript.SQL, currentCommandScript.Parameters, commandBehavior);

                            // With a single command there is no commit and nothing left to run, so
                            // the reader is not hooked.
                            if (m_CommandCollection.Count > 1)
                            {
                                m_DataReader = dataReader;
                                dataReader.OnFetchCompleted += OnFetchCompleted;
                                // A schema-only read fetches no rows, so completion is triggered
                                // at once to commit and run the trailing commands.
                                if (commandBehavior == CommandBehavior.SchemaOnly)
                                    OnFetchCompleted(this, EventArgs.Empty);
                            }
                            // Stops the loop, so no command after the first SELECT runs here.
                            break;
                        }

                        // TryEnter does not block; the lock is taken once and then held until the
                        // finally block.
                        if (!hasExclusiveSaveProviderAccess)
                            hasExclusiveSaveProviderAccess = System.Threading.Monitor.TryEnter(provider);

                        // Ожидание освобождения SaveProvider
                        if (!hasExclusiveSaveProviderAccess)
                        {
                            REnvironment.Current.Protocol.PutDebugMessage("Ожидание монопольного доступа к соединению ...");
                            // While waiting, the dispatcher thread keeps pumping events, and each
                            // attempt sleeps 10 ms when a WPF application exists.
                            while (!hasExclusiveSaveProviderAccess)
                            {
                                //Ожидание монопольного доступа к Захвату
                                if (System.Windows.Application.Current != null)
                                {
                                    // Если это основной поток (не фоновый)
                                    if (System.Threading.Thread.CurrentThread == System.Windows.Application.Current.Dispatcher.Thread)
                                        System.Windows.Application.Current.Dispatcher.DoEvents();
                                    System.Threading.Thread.Sleep(10);
                                }
                                hasExclusiveSaveProviderAccess = System.Threading.Monitor.TryEnter(provider);
                            }
                            REnvironment.Current.Protocol.PutDebugMessage("После ожидания, монопольный доступ к соединению получен");
                        }

                        // A transaction is opened only if none is active, and only a transaction
                        // opened here is later committed or rolled back by this adapter.
                        if (!provider.IsTransactionActive)
                        {
                            provider.BeginTransaction(null);
                            m_CommitTransaction = true;
                        }
                                
                        m_CurrentCommand = provider.GetCommand();
                        m_CurrentCommand.ExecuteDml(currentCommandScript.SQL, currentCommandScript.Parameters);
                    }
                    catch (Exception e)
                    {
                        // Rolls back only the transaction this call opened.
                        if (m_CommitTransaction)
                        {
                            provider.Rollback();
                            m_CommitTransaction = false;
                        }

                        // Every registered temporary table is tried, and DeleteTmpTable skips
                        // tables that do not exist.
                        foreach (string tmpTable in this.SqlQuery.TemporaryTablesList.Values)
                        {
                            this.DeleteTmpTable(tmpTable, provider);
                        }

                        // The new message is the original message, a blank line, then the SQL
                        // text; a ThreadAbortException is rethrown unchanged.
                        if (currentCommandScript != null && !(e is System.Threading.ThreadAbortException))
                            throw new Exception(string.Format("{1}\n\n{0}", currentCommandScript.SQL, e.Message), e);
                        throw;
                    }
                }
            }
            finally
            {
                // The lock is released here even when a reader is returned, so trailing commands
                // take their own lock in OnFetchCompleted.
                if (hasExclusiveSaveProviderAccess)
                    System.Threading.Monitor.Exit(provider);

                if (m_CurrentCommand != null)
                {
                    m_CurrentCommand.Dispose();
                }
            }

            // With only DML commands, such as [DML, DML], the last index is 1, so OnFetchCompleted
            // just commits and its loop from index 2 runs nothing.
            if (m_CommitTransaction && !hasSelectLastStatement)
                OnFetchCompleted(this, EventArgs.Empty);

            return dataReader;
        }

        /// <summary>
        /// Прервать выполнение
        /// </summary>
        public void Stop()
        {
            // Cancels only the command currently assigned; it does nothing before the first
            // command or after the field is cleared.
            if (m_CurrentCommand != null)
                m_CurrentCommand.Cancel();
        }

        /// <summary>
        /// Уделить созданную временную таблицу
        /// </summary>
        /// <param name="tmpTableName">Имя временной таблицы</param>
        /// <param name="provider">Провайдер</param>
        private void DeleteTmpTable(string tmpTableName, IRSaveProvider provider)
        {
            // Checks Oracle's User_Tables first, using the upper-cased name because Oracle stores
            // unquoted names in upper case.
            RBaseCommand deleteTmpTable = new RBaseCommand("Select Table_name from User_Tables where Table_name = :tmpTableName");
            deleteTmpTable.Parameters.Add("tmpTableName", tmpTableName.ToUpper());

            using (IDataReader data = provider.ExecuteReader(deleteTmpTable.SQL, deleteTmpTable.Parameters))
                if (data.Read())
                {
                    try
                    {
                        // Any error from the drop is swallowed, so cleanup never hides the
                        // exception that triggered it.
                        provider.ExecuteDml("Drop Table " + tmpTableName, new RDynamicPropertyCollection());
                    }
                    catch
                    {
                        // А если совсем не получилось очистить, значит, 
                        //командой выше очистить получилось и все ок.
                    }
                }
        }

        /// <summary>
        /// Создать и открыть DataReader только для считывания схемы коллекции 
        /// </summary>
        /// <param name="provider">IRSaveProvider</param>
        /// <returns>IRDataReader</returns>
        public IRDataReader ExecuteReaderForShema(IRSaveProvider provider)
        {
            // Runs the pre-SELECT commands like a full execution but opens the reader with
            // SchemaOnly, which immediately commits and runs the trailing commands.
            return this.InternalExecuteReader(provider, CommandBehavior.SchemaOnly);
        }

        private void OnFetchCompleted(object sender, EventArgs args)
        {
            // Interlocked.Exchange takes the stored reader exactly once, so the handler is
            // detached only once even if completion is raised more than once.
            IRDataReader tmpReader = Interlocked.Exchange<IRDataReader>(ref m_DataReader, null);
            if (tmpReader != null)
                tmpReader.OnFetchCompleted -= OnFetchCompleted;

            // Uses a provider taken from the pool and disposes it when done.
            using (IRSaveProvider newProvider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                lock (newProvider)
                {
                    // The commit runs only when this adapter opened the transaction, and the flag
                    // is cleared so it happens once.
                    if (m_CommitTransaction)
                    {
                        if (newProvider.IsTransactionActive)
                            newProvider.Commit();
                        m_CommitTransaction = false;
                    }

                    // Runs the commands that follow the last executed one; the range is empty when
                    // the last executed command was the final one.
                    for (int i = m_nLastCommandIndex + 1; i < m_CommandCollection.Count; i++)
                    {
                        RBaseCommand currentCommand = m_CommandCollection[i];
                        newProvider.ExecuteDml(currentCommand.SQL, currentCommand.Parameters);
                    }
                    // Wakes any threads waiting on this provider object through Monitor.Wait.
                    Monitor.PulseAll(newProvider);
                }
            }
        }
    }
}
