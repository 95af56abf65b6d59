/*
 * View model for reviewing how a client's stoplist entries change. LoadClientStoplistInfo turns
 * the manager's compared match lists into ClientStoplistMatchViewModel rows tagged Removed, Added
 * or Unaffected, and summarises each current or potential stoplist by the kind of change its rows
 * show. Selecting a stoplist filters the match view to that stoplist's rows and updates the
 * descriptive texts. On OK, SyncMatches writes the rows back into the manager's MatchesToAdd and
 * MatchesToDelete. In standalone mode the changes are then saved in a transaction and a match
 * count is published to the activity; otherwise the activity is only flagged to continue saving.
 * LoadClientStoplistInfo must run before OK, since it sets the manager that both paths use.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Core;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.FinancialMonitoring;
using QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities;
using QUARATOR.Legal;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels
{
    public class ClientStoplistChangesViewModel : RBaseEditablePhaseViewModel
    {
        private StoplistWithChangesStatusViewModel m_SelectedStoplist;

        /// <summary>
        /// Created once on the first read of ClientStoplistMatches and reused afterwards over
        /// m_ClientStoplistMatchesAll.
        /// </summary>
        private RListCollectionView m_View;

        private ClientStoplistMatchViewModel m_SelectedClientStoplistMatch;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="activity">Деятельность</param>
        public ClientStoplistChangesViewModel(IActivity activity)
            : base(activity)
        {
        }

        /// <summary>
        /// Менеджер изменений стоп-листов
        /// </summary>
        protected IClientStoplistInfoManager ClientStoplistInfoManager { get; set; }

        /// <summary>
        /// Стоп-листы, в которые входит или может войти клиент
        /// </summary>
        private ObservableCollection<StoplistWithChangesStatusViewModel> m_ClientStoplists = new ObservableCollection<StoplistWithChangesStatusViewModel>();

        /// <summary>
        /// Стоп-листы
        /// </summary>
        public ObservableCollection<StoplistWithChangesStatusViewModel> ClientStoplists
        {
            get { return m_ClientStoplists; }
        }

        /// <summary>
        /// Выбранный стоп-лист
        /// </summary>
        public StoplistWithChangesStatusViewModel SelectedStoplist
        {
            get
            {
                return m_SelectedStoplist;
            }
            set
            {
                // Besides itself, notifies the match view and the description, since both are
                // computed from the selected stoplist.
                m_SelectedStoplist = value;
                RaisePropertyChanged(() => this.SelectedStoplist);
                RaisePropertyChanged(() => this.ClientStoplistMatches);
                RaisePropertyChanged(() => this.SelectedStoplistDescription);
            }
        }

        /// <summary>
        /// Описание выбранного стоп-листа
        /// </summary>
        public string SelectedStoplistDescription
        {
            get
            {
                if (SelectedStoplist != null)
                {
                    // Maps the stoplist's change kind to the text shown; no selection or any other
                    // value yields an empty string.
                    switch (SelectedStoplist.ContentsChanges)
                    {
                        case StoplistContentsChanges.Added:
                            return "Обнаружено совпадение с субъектами стоп-листа";
                        case StoplistContentsChanges.Changed:
                            return "Обнаружены новые совпадения; старые совпадения утратили силу";
                        case StoplistContentsChanges.Removed:
                            return "Клиент больше не имеет совпадений с субъектами данного стоп-листа";
                        case StoplistContentsChanges.Unaffected:
                            return "В выбранном стоп-листе изменений нет";
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Все отождествления
        /// </summary>
        private ObservableCollection<ClientStoplistMatchViewModel> m_ClientStoplistMatchesAll = new ObservableCollection<ClientStoplistMatchViewModel>();

        /// <summary>
        /// Вхождения клиента в стоп-лист
        /// </summary>
        public RListCollectionView ClientStoplistMatches
        {
            get
            {
                if (m_View == null)
                {
                    m_View = new RListCollectionView(m_ClientStoplistMatchesAll);
                }
                
                // The filter is reassigned on every read; it keeps only rows whose StoplistID
                // equals the selected stoplist's, and with no selection it hides every row.
                m_View.Filter = delegate(object slm)
                {
                    return SelectedStoplist != null && ((ClientStoplistMatchViewModel)slm).StoplistID == SelectedStoplist.StoplistID;
                };

                return this.m_View;
            }
        }

        /// <summary>
        /// Выбранное вхождение клиента в стоп-лист
        /// </summary>
        public ClientStoplistMatchViewModel SelectedClientStoplistMatch
        {
            get
            {
                return m_SelectedClientStoplistMatch;
            }
            set
            {
                // Only the description is notified, because it is the one value computed from this
                // selection.
                m_SelectedClientStoplistMatch = value;
                RaisePropertyChanged(() => this.SelectedClientStoplistMatchDescription);
            }
        }

        /// <summary>
        /// Описание выбранного совпадения со стоп-листом
        /// </summary>
        public string SelectedClientStoplistMatchDescription
        {
            get
            {
                if (SelectedClientStoplistMatch != null)
                {
                    // Unaffected rows get an informational text, while Added and Removed phrase
                    // the pending action as a question.
                    switch (SelectedClientStoplistMatch.Action)
                    {
                        case ClientStoplistMatchAction.Added:
                            return "Добавить связь с выявленным субъектом стоп-листа?";
                        case ClientStoplistMatchAction.Removed:
                            return "Исключить клиента из стоп-листа?";
                        case ClientStoplistMatchAction.Unaffected:
                            return "Вхождение не изменилось";
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Режим деятельности
        /// </summary>
        public bool IsStandaloneActivityMode { get; set; }

        /// <summary>
        /// Загрузить информацию об измененях в стоп-листах для клиента
        /// </summary>
        /// <param name="bApplyAction">Режим применения действия</param>
        /// <param name="clientStoplistInfoManager">Менеджер изменений стоп-листов для клиента</param>
        /// <returns>Есть ли вхождения в список стоп-листов</returns>
        public bool LoadClientStoplistInfo(bool bApplyAction, IClientStoplistInfoManager clientStoplistInfoManager)
        {
            // The manager is kept because SyncMatches, SetOutParameter and the standalone save all
            // call it again later.
            ClientStoplistInfoManager = clientStoplistInfoManager;
            IClientStoplistInfo clientStoplistInfo = clientStoplistInfoManager.GetClientStoplistInfo();
            // Compare runs before the three match lists are read, so the rows reflect the
            // comparison.
            clientStoplistInfo.Compare();
            // Every row gets the same apply flag and an action fixed by the list it came from:
            // delete-list rows become Removed, add-list rows Added, the rest Unaffected. Rows are
            // appended, not replaced, so a second call adds them again.
            m_ClientStoplistMatchesAll.AddRange(
                from match in clientStoplistInfo.MatchesToDelete
                select new ClientStoplistMatchViewModel(bApplyAction, ClientStoplistMatchAction.Removed, match));

            m_ClientStoplistMatchesAll.AddRange(
                from match in clientStoplistInfo.MatchesToAdd
                select new ClientStoplistMatchViewModel(bApplyAction, ClientStoplistMatchAction.Added, match));

            m_ClientStoplistMatchesAll.AddRange(
                from match in clientStoplistInfo.MatchesUnaffected
                select new ClientStoplistMatchViewModel(bApplyAction, ClientStoplistMatchAction.Unaffected, match));

            // Built only after all rows exist, because each stoplist's status is computed by
            // scanning m_ClientStoplistMatchesAll; the query runs when AddRange enumerates it.
            var stoplists = from stoplist in clientStoplistInfo.CurrentAndPotentialStoplists
                            select new StoplistWithChangesStatusViewModel(
                                GetStoplistContentsChanges(stoplist, this.m_ClientStoplistMatchesAll), stoplist);

            m_ClientStoplists.AddRange(stoplists);
            // True when the client has at least one current or potential stoplist, even if none of
            // them changed.
            return m_ClientStoplists.Count > 0;
        }

        /// <summary>
        /// Находит тип изменений стоп-листа
        /// </summary>
        private StoplistContentsChanges GetStoplistContentsChanges(IStoplist stoplist, IList<ClientStoplistMatchViewModel> stoplistMatches)
        {
            // Only this stoplist's rows count; the query is enumerated again by each Count below.
            var sl_exts = from slmExt in stoplistMatches where slmExt.StoplistID == stoplist.ID select slmExt;
            // Added rows alone give Added, Removed rows alone give Removed, and both give Changed;
            // for example, one Added and one Removed row for stoplist 7 yield Changed, while only
            // Unaffected rows or none leave Unaffected.
            StoplistContentsChanges result = StoplistContentsChanges.Unaffected;
            if (sl_exts.Where(slmExt => slmExt.Action == ClientStoplistMatchAction.Added).Count() > 0)
            {
                result = StoplistContentsChanges.Added;
            }
            if (sl_exts.Where(slmExt => slmExt.Action == ClientStoplistMatchAction.Removed).Count() > 0)
            {
                if (result == StoplistContentsChanges.Unaffected)
                {
                    result = StoplistContentsChanges.Removed;
                }
                else
                {
                    result = StoplistContentsChanges.Changed;
                }
            }
            return result;
        }

        /// <summary>
        /// Перенос матчей из списка на форме в коллекции совпадений (Синхронизация)
        /// </summary>
        protected void SyncMatches()
        {
            // Both output lists are cleared first, so each OK rebuilds them from the rows without
            // duplicates.
            var sm = ClientStoplistInfoManager.GetClientStoplistInfo();
            sm.MatchesToAdd.Clear();
            sm.MatchesToDelete.Clear();

            // Standalone mode fills only MatchesToDelete, taking rows whose ApplyAction is true
            // with Removed and rows whose ApplyAction is false with Added; MatchesToAdd stays
            // empty.
            if (IsStandaloneActivityMode)
            {
                foreach (var vmsm in m_ClientStoplistMatchesAll)
                {
                    if ((vmsm.ApplyAction && vmsm.Action == ClientStoplistMatchAction.Removed)
                        || (!vmsm.ApplyAction && vmsm.Action == ClientStoplistMatchAction.Added)) // действие нужно отменить
                    {
                        sm.MatchesToDelete.Add(vmsm.ClientStoplistMatch);
                    }
                }
            }
            else
            {
                // Otherwise only rows with ApplyAction set are passed on: Added goes to
                // MatchesToAdd, Removed to MatchesToDelete, and Unaffected rows are dropped.
                foreach (var vmsm in from vm in m_ClientStoplistMatchesAll where vm.ApplyAction select vm)
                {
                    if (vmsm.Action == ClientStoplistMatchAction.Added)
                    {
                        sm.MatchesToAdd.Add(vmsm.ClientStoplistMatch);
                    }
                    else if (vmsm.Action == ClientStoplistMatchAction.Removed)
                    {
                        sm.MatchesToDelete.Add(vmsm.ClientStoplistMatch);
                    }
                }
            }
        }

        /// <summary>
        /// Устанавливает количество вхождений клиента в стоп-листы
        /// </summary>
        private void SetOutParameter()
        {
            // Counts current and potential entries together, skipping any whose IBaseObject
            // Deleted flag is set; for example, three current and two potential entries with one
            // deleted give 4. The count is written to the activity cast as
            // ClientStoplistChangesPhaseActivity.
            var clientStoplistInfo = ClientStoplistInfoManager.GetClientStoplistInfo();
            var stoplists = clientStoplistInfo.CurrentStoplistEntries.Concat(clientStoplistInfo.PotentialStoplistEntries);

            ((ClientStoplistChangesPhaseActivity)Activity).StoplistMatchCount = stoplists.Count(slm => !(slm as IBaseObject).Deleted);
        }

        /// <summary>
        /// Выполнение действий по кнопке ОК для обычного режима работы модуля
        /// </summary>
        protected void OnOkCommandActions()
        {
            // Non-standalone path: nothing is saved here; the activity is flagged with
            // IsContinueSave and then the base OK handling runs.
            var activity = this.Activity as ClientStoplistChangesActivity;
            activity.IsContinueSave = true;
            base.OnOkCommand();
        }

        /// <summary>
        /// Выполнение действий по кнопке ОК для автономного режима работы модуля
        /// </summary>
        protected void OnOkCommandStandaloneActions()
        {
            // The pooled provider is disposed by the using block and stays locked while both save
            // attempts run.
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                lock (provider)
                {
                    try
                    {
                        // Save, out parameter and commit happen in one transaction; the base OK
                        // runs only after a successful commit.
                        provider.BeginTransaction(ScriptState);
                        ClientStoplistInfoManager.SaveStoplistChanges(provider);
                        SetOutParameter();
                        provider.Commit();
                        base.OnOkCommand();
                    }
                    catch (RGeneralException generalException)
                    {
                        // After rollback, ShowErrors decides whether the save is retried: when it
                        // returns true, the same steps are repeated once in a new transaction.
                        if (provider.IsTransactionActive)
                            provider.Rollback();
                        if (ShowErrors(generalException.ErrorCollection))
                        {
                            try
                            {
                                provider.BeginTransaction(ScriptState);
                                ClientStoplistInfoManager.SaveStoplistChanges(provider);
                                this.SetOutParameter();
                                provider.Commit();
                                base.OnOkCommand();
                            }
                            catch (RGeneralException e)
                            {
                                // If the second failure holds entries that GetOnlyErrorsCollection
                                // keeps, the transaction is rolled back and the failure is
                                // recorded and shown; otherwise a still active transaction is
                                // committed and OK completes.
                                if (e.ErrorCollection.GetOnlyErrorsCollection.Count > 0)
                                {
                                    if (provider.IsTransactionActive)
                                        provider.Rollback();
                                    ScriptState.ErrorCollection.Add(e);
                                    ShowErrors(e.ErrorCollection);
                                }
                                else
                                {
                                    if (provider.IsTransactionActive)
                                    {
                                        provider.Commit();
                                        base.OnOkCommand();
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                // Any other failure of the retry is rolled back, recorded in the
                                // script and shown, with no further attempt.
                                if (provider.IsTransactionActive)
                                    provider.Rollback();
                                ScriptState.ErrorCollection.Add(e);
                                ShowErrors(e);
                            }
                        }
                    }
                    catch (Exception generalException)
                    {
                        // Catches failures of the first attempt that are not RGeneralException;
                        // these are recorded and shown but never retried.
                        if (provider.IsTransactionActive)
                            provider.Rollback();
                        ScriptState.ErrorCollection.Add(generalException);
                        ShowErrors(generalException);
                    }
                }
            }
        }

        /// <summary>
        /// Выполнение действий по нажатию кнопки ОК
        /// </summary>
        protected override void OnOkCommand()
        {
            // Sync runs first, so both paths work on manager lists that match the rows as they
            // currently stand.
            SyncMatches();
            if (IsStandaloneActivityMode)
            {
                OnOkCommandStandaloneActions();
            }
            else
            {
                OnOkCommandActions();
            }
        }

        protected override void OnCloseCommand()
        {
            // Only standalone mode reports the close as a user cancel; in the other mode closing
            // adds no error.
            if (IsStandaloneActivityMode)
                ErrorCollection.Add(RError.USER_CANCEL);
            base.OnCloseCommand();
        }
    }
}
