using System;
using QUARATOR.Common;
using QUARATOR.Business.Client;
using QUARATOR.FinancialMonitoring.Services;
using QUARATOR.Business.Core;
using QUARATOR.Core;

namespace QUARATOR.FinancialMonitoring
{
    /// <summary>
    /// Holds one client's stop-list match set; every member except the parameterless constructor
    /// path assumes a Load call has run first, otherwise m_ClientStoplistInfo is null.
    /// </summary>
    public class RClientStoplistInfoManager : IClientStoplistInfoManager
    {
        #region Fields

        /// <summary>
        /// Множество объектов "Совпадение в стоп-листе"  
        /// </summary>
        private RClientStoplistInfo m_ClientStoplistInfo;

        private IClient m_Client;

        #endregion

        #region Constructors
        /// <summary>
        /// Leaves the manager unloaded; GetClientStoplistInfo throws and the other members
        /// dereference null until LoadClientStoplistEntries is called.
        /// </summary>
        public RClientStoplistInfoManager()
            : base()
        {
 
        }

        public RClientStoplistInfoManager(IClient client)
            :base()
        {
            LoadClientStoplistEntries(client);
        }

        /// <summary>
        /// Loads the match set scoped to the given nOPID and nPHID instead of the client alone.
        /// </summary>
        public RClientStoplistInfoManager(IClient client, decimal nOPID, int nPHID)
            : base()
        {
            LoadClientStoplistEntries(client, nOPID, nPHID);
        }

        #endregion

        #region Methods

        public bool HasDifferences 
        { 
            get 
            { 
                // Throws NullReferenceException when nothing has been loaded yet.
                return m_ClientStoplistInfo.HasDifferences; 
            } 
        }

        /// <summary>
        /// When true, saving compares first, records only additions, and leaves MatchesToDelete
        /// untouched.
        /// </summary>
        public bool DelayedConfirm { get; set; }

        #endregion

        #region IClientStoplistInfoManager Members
        /// <summary>
        /// Метод для получения интерфейса "Клиент имеет совпадения в стоп-листах."
        /// </summary>
        /// <returns>Интерфейс "Клиент имеет совпадения в стоп-листах"</returns>
        public IClientStoplistInfo GetClientStoplistInfo()
        {
            // Reports the unloaded state with a dedicated exception instead of returning null.
            if (m_ClientStoplistInfo == null)
                throw new RNotLoadedClientStoplistInfoException();
            return m_ClientStoplistInfo;
        }

        /// <summary>
        /// Метод для загрузки данных о совпадении клиента со стоп-листом
        /// </summary>
        /// <param name="client">Клиент</param>
        public void LoadClientStoplistEntries(IClient client)
        {
            // The client is kept so SaveStoplistChanges can stamp its ID and type on saved
            // matches.
            m_Client = client;
            m_ClientStoplistInfo = new RClientStoplistInfo(client);
        }

        /// <summary>
        /// Метод для загрузки данных о совпадении клиента со стоп-листом
        /// </summary>
        /// <param name="client">Клиент</param>
        public void LoadClientStoplistEntries(IClient client, decimal nOPID, int nPHID)
        {
            m_Client = client;
            m_ClientStoplistInfo = new RClientStoplistInfo(client, nOPID, nPHID);
        }

        /// <summary>
        /// Сохранение изменений.
        /// </summary>
        public void SaveStoplistChanges(IRSaveProvider provider)
        {
            // With delayed confirmation the add/delete lists are rebuilt here, so they reflect
            // state at save time rather than at load time.
            if (DelayedConfirm)
                m_ClientStoplistInfo.Compare();

            foreach (RStoplistMatch match in m_ClientStoplistInfo.MatchesToAdd)
            {
                // Forces an insert: each match in MatchesToAdd is written as a new row owned by
                // this client with UnApproved status.
                match.New = true; 
                match.MemberID = m_Client.ID;
                // Assumes the client's TypeID is a valid RObjectStandardTypes value.
                match.MemberStatus = (RObjectStandardTypes)m_Client.TypeID; 
                match.MatchStatus = StoplistMatchStatus.UnApproved;
                match.Save(provider);
            }

            if (DelayedConfirm == false)
            {
                // Removed matches are kept as Excluded rows, not deleted, so the exclusion stays
                // recorded.
                foreach (RStoplistMatch match in m_ClientStoplistInfo.MatchesToDelete)
                {
                    match.MatchStatus = StoplistMatchStatus.Excluded;
                    // Trim drops the leading space when Remark is null or empty, so the result
                    // never starts with a blank.
                    match.Remark = (match.Remark + " [Принудительное исключение из стоп-листа]").Trim();
                    match.Save(provider);
                }
            }

            // Negative matches are created before they are actualized; both run on every save even
            // when nothing was added or removed.
            new NegativeStoplistMacthCreator { OperationID = provider.ScriptState.OperationID, MemberID = m_Client.ID, MemberTypeID = m_Client.TypeID }.Execute(provider);
            new NegativeStoplistMacthActualizer { OperationID = provider.ScriptState.OperationID, MemberID = m_Client.ID, MemberTypeID = m_Client.TypeID }.Execute(provider);

            // History is written only when something changed; under delayed confirmation deletions
            // do not count because they were not saved.
            if (DelayedConfirm ? m_ClientStoplistInfo.MatchesToAdd.Count > 0 :
                m_ClientStoplistInfo.MatchesToAdd.Count > 0 || m_ClientStoplistInfo.MatchesToDelete.Count > 0)
            {
                SaveClientStoplistHistory(provider, m_Client);
            }
        }
        /// <summary>
        /// Сохранение истории заполнения стоп-листов
        /// </summary>
        public void SaveClientStoplistHistory(IRSaveProvider provider, IClient client)
        {
            RClientStoplistHistoryInfo historyInfo = new RClientStoplistHistoryInfo(client);
            // The history row is only queued on the provider; it is persisted with the provider's
            // save.
            provider.HistoryObjects.Add(historyInfo);
        }
        /// <summary>
        /// Метод для обновления сущности 'Найденные совпадения клиентов в стоп-листах' для указанного ФЛ и ЮЛ
        /// </summary>
        public void PurgeStoplistMatches(IRSaveProvider provider, IClient client)
        {
            // Without MatchStatus the cleaner is not narrowed by status, unlike the overload
            // below.
            new StoplistSearchResultsCleaner
            { 
                MemberID = client.ID, 
                MemberTypeID = client.TypeID 
            }.Execute(provider);
        }
        /// <summary>
        /// Метод для удаления найденных совпадений клиентов в стоп-листах для клиентa
        /// </summary>
        public void PurgeStoplistMatches(IRSaveProvider provider, IClient client, StoplistMatchStatus matchStatus)
        {
            new StoplistSearchResultsCleaner 
            { 
                MemberID = client.ID, 
                MemberTypeID = client.TypeID, 
                MatchStatus = matchStatus 
            }.Execute(provider);
        }

        public void ReReadCurrentMatches()
        {
            m_ClientStoplistInfo.ReReadCurrentMatches();
        }
        /// <summary>
        /// Метод для переписывания информации обо всех потенциальных совпадениях с учетом имеющихся исключений
        /// </summary>
        public void ReReadPotentialMatches()
        {
            m_ClientStoplistInfo.ReReadPotentialMatches();
        }
        /// <summary>
        /// Наполнение протокола проверки стоп-листов
        /// </summary>
        public void StoplistCheckAddProtocol(IRSaveProvider provider, IClient client)
        {
            // Uses the script state's OPID, not the OperationID used by the negative-match steps
            // in SaveStoplistChanges.
            var writer = new ClientStoplistCheckProtocolWriter(provider.ScriptState.OPID, client.TypeID, client.ID);

            writer.Execute(provider);
        }
        #endregion
    }
}
