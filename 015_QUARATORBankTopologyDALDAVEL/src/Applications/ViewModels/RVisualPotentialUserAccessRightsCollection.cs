/*
 * Loads the potential access rights of an object and exposes them as bindable
 * RVisualPotentialAccessRight rows. The constructor loads the business collection at once, and the
 * row list is built on first read. Every row shares one check command and one role-change
 * dictionary.
 */
using System.Collections.ObjectModel;
using System.Linq;
using QUARATOR.Business.BankTopology;

namespace QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels
{
    public class RVisualPotentialUserAccessRightsCollection : QUARATOR.Core.ObservableObject
    {
        RPotentialUserAccessRightsCollection m_Collection;
        ObservableCollection<RVisualPotentialAccessRight> m_ObservableCollection;
        QUARATOR.Common.RObject m_ObjectWithRights;
        System.Windows.Input.ICommand m_CheckCommand;
        System.Collections.Generic.Dictionary<RUserRole, bool> m_RolesAccessRightsChangesDictionary;

        /// <summary>
        /// Sent to the loader as 1 when set and 0 otherwise.
        /// </summary>
        bool m_IgnoreCycleDependency;

        public RVisualPotentialUserAccessRightsCollection(QUARATOR.Common.RObject objWithRights, 
                                                          System.Windows.Input.ICommand checkCommand, 
                                                          System.Collections.Generic.Dictionary<RUserRole, bool> dict,
                                                          bool ignoreCycleDepFlag = false)
        {
            m_IgnoreCycleDependency = ignoreCycleDepFlag;

            // Asks for rights with owner type 110 for this object's ID. Load runs here, so
            // constructing the object already reads data.
            m_Collection = new RPotentialUserAccessRightsCollection(110, objWithRights.ID, m_IgnoreCycleDependency ? 1 : 0);
            m_Collection.Load();
            m_ObjectWithRights = objWithRights;
            m_CheckCommand = checkCommand;
            m_RolesAccessRightsChangesDictionary = dict;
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
                        foreach (RPotentialUserAccessRight item in m_Collection)
                        {
                            // Every loaded item is marked New before it is wrapped.
                            item.New = true;
                            // Rows get no owners map, no direct-access command and no
                            // RightsCollection, so the pruning step in OwnerRolesForOwners is
                            // skipped for them.
                            m_ObservableCollection.Add(new RVisualPotentialAccessRight(item, m_CheckCommand, m_RolesAccessRightsChangesDictionary));
                        }
                    }
                    // For a type-220 object, its own entry (same ID, type 110) is removed from the
                    // list. If no such row exists, Remove(null) returns false and nothing changes.
                    if (m_ObjectWithRights.TypeID == 220)
                    {
                        RVisualPotentialAccessRight userVisualAccessRight = 
                            m_ObservableCollection.FirstOrDefault(cur => cur.ID == m_ObjectWithRights.ID && cur.TypeID == 110);
                        m_ObservableCollection.Remove(userVisualAccessRight);
                    }
                }

                return m_ObservableCollection;
            }
        }
    }
}
