/*
 * Loads every potential user access right through its adapter when constructed, and exposes the
 * rights as observable wrapper items built once, on first read. Each wrapper gets the command held
 * at that moment and a starting tick equal to the constructor flag, and its right is marked new.
 * The same ObservableCollection instance is returned on every later read, so removals made by
 * callers persist.
 */
using System.Collections.ObjectModel;
using QUARATOR.Business.BankTopology;
using System.Windows.Input;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Collection;

namespace QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels
{
    public class RVisualAllUserAccessRightsCollection : ObservableObject
    {
        private ICommand m_CheckUncheckCommand;
        /// <summary>
        /// Starting tick for every wrapper item, applied when ObservableCollection is first built.
        /// </summary>
        private bool m_BeginFlag;
        private RPotentialUserAccessRightsCollection m_Collection;
        private ObservableCollection<RVisualPotentialAccessRight> m_ObservableCollection;

        public RVisualAllUserAccessRightsCollection(ICommand checkuncheckCommand, bool beginFlag)
        {
            this.m_CheckUncheckCommand = checkuncheckCommand;
            this.m_BeginFlag = beginFlag;
            this.m_Collection = new RPotentialUserAccessRightsCollection();
            var adapter = new RGetAllUserAccessRightsAdapter();
            this.m_Collection.Adapter = adapter;
            this.m_Collection.Load();
        }

        public ObservableCollection<RVisualPotentialAccessRight> ObservableCollection
        {
            get
            {
                if (m_ObservableCollection == null)
                {
                    m_ObservableCollection = new ObservableCollection<RVisualPotentialAccessRight>();
                    if (m_Collection != null)
                    {
                        // Changing CheckUncheckCommand after this loop does not reach items
                        // already built, since each one receives the command when it is
                        // constructed.
                        foreach (RPotentialUserAccessRight right in m_Collection)
                        {
                            right.New = true;
                            RVisualPotentialAccessRight item = new RVisualPotentialAccessRight(right, CheckUncheckCommand);
                            item.IsAccessEnabled = m_BeginFlag;
                            m_ObservableCollection.Add(item);
                        }
                    }
                }
                return m_ObservableCollection;
            }
        }

        public ICommand CheckUncheckCommand
        {
            get
            {
                return m_CheckUncheckCommand;
            }
            set
            {
                m_CheckUncheckCommand = value;
                RaisePropertyChanged( () => CheckUncheckCommand );
            }
        }
    }
}
