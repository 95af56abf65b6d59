using System;
using System.Collections.Generic;
using System.Linq;

using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.Business.Client;
using QUARATOR.Business.Legal;

namespace QUARATOR.FinancialMonitoring
{

    /// <summary>
    /// Схема, реализующая IClientStoplistInfo
    /// </summary>
    public class RClientStoplistInfo : IClientStoplistInfo
    {

        private QUARATOR.Business.Client.IClient m_Client;

        // Операция и графа протокола клиента для загрузки и сравнения перечней (для исторического случая)
        private decimal m_nOPID;
        private int m_nPHID;

        private bool m_bIsCurrentMatchesLoaded;       // Факт того, что загрузка информации о текущих совпадениях с перечнями УЖЕ выполнялась
        private bool m_bIsPotentialMatchesLoaded;     // Факт того, что загрузка информации о потенциальных совпадениях с перечнями УЖЕ выполнялась

#region Стратегия чтения

        /// <summary>
        /// Текущая стратегия чтения информации о совпадениях
        /// со сведениями из перечней
        /// </summary>
        private StoplistInfoReadStrategy m_strategy;

#endregion

        private IStoplistMatchesList m_CurrentStoplistEntries;
        private IStoplistMatchesList m_PotentialStoplistEntries;

        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        private RClientStoplistInfo() {
            // Both public constructors run this, so the three result lists are never null, even
            // before Compare.
            Initialization();
        }

        /// <summary>
        ///  Специализированный конструктор, создающий объект для работы с актуальной информацией о действующих перечнях клиента
        /// </summary>
        /// <param name="client">
        /// Клиент
        /// </param>
        public RClientStoplistInfo(QUARATOR.Business.Client.IClient client) 
            : this() 
        {
            m_Client = client;
            m_strategy = StoplistInfoReadStrategy.CurrentStrategy;
        }

        /// <summary>
        /// Специализированный конструктор, создающий объект для работы с историческими совпадениями клиента с действующими перечнями
        /// </summary>
        /// <param name="client">
        /// Клиент
        /// </param>
        /// <param name="nOPID">
        /// Операция протокола клиента
        /// </param>
        /// <param name="nPHID">
        /// Графа протокола клиента
        /// </param>
        public RClientStoplistInfo(QUARATOR.Business.Client.IClient client, decimal nOPID, int nPHID)
            : this()
        {
            m_Client = client;
            // The operation and column are used only by the historical strategy. In the current
            // strategy they stay zero.
            m_nOPID = nOPID;
            m_nPHID = nPHID;
            m_strategy = StoplistInfoReadStrategy.HistoricalStrategy;
        }

        #region IClientStoplistInfo Members

        /// <summary>
        /// Возвращает полный список действующих и потенциально БЫВШИХ действующих перечней,
        /// к которым причастен субъект
        /// </summary>
        public IList<IStoplist> CurrentAndPotentialStoplists
        {
            get
            {
                // Reading this loads both lists if needed. Distinct relies on IStoplist's own
                // equality to merge stoplists present in both.
                return CurrentStoplistEntries.Stoplists.Concat(PotentialStoplistEntries.Stoplists.AsEnumerable()).Distinct().ToList();
            }
        }

        /// <summary>
        /// Список ФАКТИЧЕСКИХ совпадений участника операции с записями перечней.
        /// </summary>
        public IStoplistMatchesList CurrentStoplistEntries
        {
            get
            {
                // Lazy load. The flag is set only after Load returns, so if Load or an unsupported
                // client type throws, the next access tries again.
                if (!m_bIsCurrentMatchesLoaded)
                {

                    IStoplistMatchesList aux;
                    if (m_strategy == StoplistInfoReadStrategy.CurrentStrategy)
                    {
                        if (m_Client is QUARATOR.Business.Client.INatural)
                            aux = new RNaturalClientCurrentStoplistEntries(m_Client as QUARATOR.Business.Client.INatural);
                        else if (m_Client is QUARATOR.Business.Legal.ILegal)
                            aux = new RLegalClientCurrentStoplistEntries(m_Client as QUARATOR.Business.Legal.ILegal);
                        else
                            throw new RGeneralException("Неподдерживаемый тип клиента");
                    }
                    else
                    {
                        // Historical current matches are supported only for natural persons. Legal
                        // clients throw here.
                        if (m_Client is QUARATOR.Business.Client.INatural)
                            aux = new RClientCurOpererationPrevStoplistEntries(m_Client as QUARATOR.Business.Client.INatural, m_nOPID, m_nPHID);
                        else
                            throw new RGeneralException("Данный режим пока не поддерживается");
                    }
                    aux.Load();
                    m_CurrentStoplistEntries = aux;
                    m_bIsCurrentMatchesLoaded = true;
                }
                return m_CurrentStoplistEntries;
            }
        }

        /// <summary>
        /// Список потенциальных совпадений участника операции с записями перечней.
        /// </summary>
        public IStoplistMatchesList PotentialStoplistEntries
        {
            get
            {
                if (!m_bIsPotentialMatchesLoaded)
                {
                    IStoplistMatchesList aux;
                    if (m_Client is QUARATOR.Business.Client.INatural)
                        aux = new RNaturalClientPotentialStoplistEntries(m_Client as QUARATOR.Business.Client.INatural);
                    else if (m_Client is QUARATOR.Business.Legal.ILegal)
                        aux = new RLegalClientPotentialStoplistEntries(m_Client as QUARATOR.Business.Legal.ILegal);
                    else
                        throw new RGeneralException("Неподдерживаемый тип клиента");
                    aux.Load();

                    // Для исторической выборки оставляются только совпадения из текущей выборки,
                    // записи перечней которых присутствуют в потенциальной выборке
                    if (m_strategy == StoplistInfoReadStrategy.HistoricalStrategy)
                    {
                        // Legal clients are rejected only here, after the potential list has
                        // already been loaded.
                        if (m_Client is QUARATOR.Business.Legal.ILegal)
                            throw new RGeneralException("Данный режим пока не поддерживается");
                        List<IStoplistMatchExtended> tmp = new List<IStoplistMatchExtended>();
                        // This list is always built with the current-state loader for naturals,
                        // not from CurrentStoplistEntries, so in historical mode it ignores
                        // m_nOPID and m_nPHID.
                        IStoplistMatchesList current_stoplist_info = new QUARATOR.FinancialMonitoring.RNaturalClientCurrentStoplistEntries(m_Client as QUARATOR.Business.Client.INatural);
                        current_stoplist_info.Load();
                        foreach (IStoplistMatchExtended slmPotential in aux)
                        {
                            // For each potential match, every match from the current loader with
                            // the same StoplistEntryID is appended. If two potential matches share
                            // an entry ID, the same current matches are appended twice.
                            var elements_of_current_stoplist_info_with_equal_IDs = from actualMatch in current_stoplist_info
                                                                                   where slmPotential.StoplistEntryID == actualMatch.StoplistEntryID
                                                                                   select actualMatch;
                            tmp.AddRange(elements_of_current_stoplist_info_with_equal_IDs);
                        }

                        // In historical mode the potential list keeps its loader object but ends
                        // up holding only items from the current loader. Potential matches with no
                        // current counterpart are dropped.
                        aux.Clear();
                        foreach (IStoplistMatchExtended exSm in tmp)
                            aux.Add(exSm);
                    }

                    m_PotentialStoplistEntries = aux;
                    m_bIsPotentialMatchesLoaded = true;
                }
                return m_PotentialStoplistEntries;
            }
        }

        /// <summary>
        /// Список элементарных совпадений, которые есть среди потенциальных, но отсутствуют среди текущих:
        /// берет элемент из PotentialMatches, у которого нет совпадений по Stoplist с CurrentMatches
        /// </summary>
        public IList<IStoplistMatchExtended> MatchesToAdd { get; private set; }

        /// <summary>
        /// Список элементарных совпадений, которые есть среди текущих, но отсутствуют среди потенциальных:
        /// берет элемент из CurrentMatches, у которого нет совпадений по Stoplist с PotentialMatches
        /// </summary>
        public IList<IStoplistMatchExtended> MatchesToDelete { get; private set; }

        /// <summary>
        /// Список элементарных совпадений из текущих, 
        /// которые присутствуют и среди потенциальных
        /// </summary>
        public IList<IStoplistMatchExtended> MatchesUnaffected { get; private set; }

        /// <summary>
        /// Признак наличия различий между текущими и потенциальными совпадениями
        /// </summary>
        public bool HasDifferences
        {
            get
            {
                if (this.CurrentStoplistEntries == null || this.PotentialStoplistEntries == null)
                    throw new RNotLoadedClientStoplistInfoException();

                // Matches are reduced to (stoplist ID, entry number) pairs, and anonymous types
                // compare by value. Except works on sets, so order and duplicates are ignored:
                // current {(1,5),(1,5)} against potential {(1,5)} gives no differences.
                var currentEntries = this.CurrentStoplistEntries.Select(
                    delegate(IStoplistMatchExtended slExt)
                    {
                        return new { StoplistID = slExt.StoplistEntry.Stoplist.ID, EntryNumber = slExt.StoplistEntry.Number };
                    });
                var potentialEntries = this.PotentialStoplistEntries.Select(
                    delegate(IStoplistMatchExtended slExt)
                    {
                        return new { StoplistID = slExt.StoplistEntry.Stoplist.ID, EntryNumber = slExt.StoplistEntry.Number };
                    });

                if (currentEntries.Except(potentialEntries).Count() == 0 &&
                    potentialEntries.Except(currentEntries).Count() == 0)
                    return false;
                return true;
            }
        }

        #endregion

        protected void Initialization()
        {
            MatchesToAdd = new List<IStoplistMatchExtended>();

            MatchesToDelete = new List<IStoplistMatchExtended>();

            MatchesUnaffected = new List<IStoplistMatchExtended>();
        }

        public void Compare()
        {

            // The result lists are cleared, not replaced. Repeated calls do not accumulate, and
            // references taken earlier from MatchesToAdd, MatchesToDelete and MatchesUnaffected
            // see the new contents.
            MatchesUnaffected.Clear();
            MatchesToAdd.Clear();
            MatchesToDelete.Clear();

            foreach (IStoplistMatchExtended slmExtCur in CurrentStoplistEntries)
            {
                // Compare keys on StoplistID plus StoplistSubjectNumber, while HasDifferences keys
                // on StoplistEntry.Stoplist.ID plus Number. The two can disagree about the same
                // data.
                if (PotentialStoplistEntries.Where(slmExtPotential => 
                    slmExtPotential.StoplistID == slmExtCur.StoplistID && slmExtPotential.StoplistSubjectNumber == slmExtCur.StoplistSubjectNumber).Count() == 0)
                    MatchesToDelete.Add(slmExtCur);
                else
                    MatchesUnaffected.Add(slmExtCur);
            }
            StoplistMatchExistingAndPotentialComparer slComparer = new StoplistMatchExistingAndPotentialComparer();
            // Except removes potential items the comparer treats as equal to an unaffected one,
            // and it also yields each remaining distinct item only once. The check below then
            // drops any potential item that still matches some current item by stoplist and
            // subject number.
            foreach (IStoplistMatchExtended slmExtPotential in PotentialStoplistEntries.Except(MatchesUnaffected, slComparer))
            {
                if (CurrentStoplistEntries.Where(slmExtCur => 
                    slmExtPotential.StoplistID == slmExtCur.StoplistID && slmExtPotential.StoplistSubjectNumber == slmExtCur.StoplistSubjectNumber).Count() == 0)
                    MatchesToAdd.Add(slmExtPotential);
            }
        }

        /// <summary>
        /// Сносит признак того, что текущие совпадения загружены
        /// </summary>
        public void ReReadCurrentMatches()
        {
            // Only the flag is reset. The reload happens on the next property access, and the
            // Matches* lists keep their old contents until Compare runs again.
            m_bIsCurrentMatchesLoaded = false;
        }

        /// <summary>
        /// Сносит признак того, что потенциальные совпадения загружены.
        /// (используется, например, если пользователь активизирует/деактивизирует перечни)
        /// </summary>
        public void ReReadPotentialMatches()
        {
            // As with current matches, Compare has to be called again for the results to reflect
            // the reload.
            m_bIsPotentialMatchesLoaded = false;
        }
    }
}
