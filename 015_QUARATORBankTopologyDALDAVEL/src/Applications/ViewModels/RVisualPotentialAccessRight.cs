/*
 * Wraps one potential access right for data binding and works out whether that right is granted
 * through roles. The role-change dictionary (role to checked or unchecked) is shared with the
 * owning view model and read again on every call. The OwnerRoles and OwnerRolesForOwners getters
 * use it to add checked roles and drop unchecked ones, and they keep the '^'-separated
 * OwnerRolesIDs string and the access flags in step. Because these getters change state, reading
 * IsDirectAccessEnabled, IsObjectDirectAccessEnabled or their "RightEnabled" partners also re-runs
 * the role sync. The role list itself is built lazily from OwnerRolesIDs on first read.
 */
using System.Collections.ObjectModel;
using System.Linq;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels
{
    public class RVisualPotentialAccessRight : ObservableObject
    {
        protected RPotentialUserAccessRight m_AccessRight;
        protected ObservableCollection<RUserRole> m_OwnerRoles;
        protected bool m_IsDirectAccessRigthChanged;
        protected IObject m_AccessRightObject;
        protected System.Windows.Input.ICommand m_CheckUncheckCommand;
        /// <summary>
        /// Shared with other rows and the owner: role to true when checked, false when unchecked.
        /// It is held by reference, so outside edits show up on the next getter read.
        /// </summary>
        protected System.Collections.Generic.Dictionary<RUserRole, bool> m_RolesAccessRightsChangesDictionary;
        /// <summary>
        /// Maps a role id to the ids of owners listed for that role. Only
        /// checkOnContainsRoleInInnerRolesList reads it.
        /// </summary>
        protected System.Collections.Generic.Dictionary<decimal, System.Collections.Generic.List<decimal>> m_RolesOwnersDictionary;
        protected ObservableCollection<RVisualPotentialAccessRight> m_RightsCollection;

        /// <summary>
        /// The dictionaries are stored as given, not copied. rolesOwnersDictionary and the
        /// direct-access command may be left null by callers that do not need them.
        /// </summary>
        public RVisualPotentialAccessRight(RPotentialUserAccessRight right, System.Windows.Input.ICommand checkCommand, System.Collections.Generic.Dictionary<RUserRole, bool> dict, System.Collections.Generic.Dictionary<decimal, System.Collections.Generic.List<decimal>> rolesOwnersDictionary = null, System.Windows .Input.ICommand checkUncheckDirectAccessRightCommand = null)
        {
            m_AccessRight = right;
            m_CheckUncheckCommand = checkCommand;
            m_RolesAccessRightsChangesDictionary = dict;
            m_RolesOwnersDictionary = rolesOwnersDictionary;
            m_CheckUncheckDirectAccessRightCommand = checkUncheckDirectAccessRightCommand;
        }

        /// <summary>
        /// Sets only the right and the check command, so the role dictionary, the owners map and
        /// the direct-access command stay null.
        /// </summary>
        public RVisualPotentialAccessRight(RPotentialUserAccessRight right, System.Windows.Input.ICommand checkCommand)
        {
            m_AccessRight = right;
            m_CheckUncheckCommand = checkCommand;
        }

        public RPotentialUserAccessRight AccessRight
        {
            get { return m_AccessRight; }
            set { m_AccessRight = value; }
        }

        public bool IsAccessEnabled
        {
            get { return m_AccessRight.Flag; }
            set
            {
                m_AccessRight.Flag = value;
                RaisePropertyChanged(() => IsAccessEnabled);
            }
        }

        /// <summary>
        /// Same flag as IsAccessEnabled but raises no notification. The role getters use it to
        /// change the value without triggering bindings.
        /// </summary>
        public bool IsAccessEnabledWithoutRaise
        {
            get { return m_AccessRight.Flag; }
            set { m_AccessRight.Flag = value; }
        }

        /// <summary>
        /// Numeric form of IsAccessEnabled: 1 when enabled, 0 otherwise.
        /// </summary>
        public decimal IsAccessEnabledDec
        {
            get { return IsAccessEnabled ? 1 : 0; }
        }

        public System.Windows.Input.ICommand CheckUncheckCommand
        {
            get { return m_CheckUncheckCommand; }
            set 
            {
                m_CheckUncheckCommand = value;
                RaisePropertyChanged(() => CheckUncheckCommand);
            }
        }

        public decimal ID
        {
            get { return AccessRight.ID; }
            set
            {
                AccessRight.ID = value;
                RaisePropertyChanged(() => ID);
            }
        }

        public long TypeID
        {
            get { return AccessRight.TypeID; }
            set
            {
                AccessRight.TypeID = value;
                RaisePropertyChanged(() => TypeID);
            }
        }

        public string Name
        {
            get { return AccessRight.Name; }
            set
            {
                AccessRight.Name = value;
                RaisePropertyChanged(() => Name);
            }
        }

        public string TypeName
        {
            get { return AccessRight.TypeName; }
            set
            {
                AccessRight.TypeName = value;
                RaisePropertyChanged(() => TypeName);
            }
        }

        /// <summary>
        /// The setter also raises IsAccessRightEnabled, because that getter reads this flag.
        /// </summary>
        public bool IsRoleAccesRight
        {
            get { return m_AccessRight.IsRoleFlag; }
            set
            {
                m_AccessRight.IsRoleFlag = value;
                RaisePropertyChanged(() => IsRoleAccesRight);
                RaisePropertyChanged(() => IsAccessRightEnabled);
            }
        }

        /// <summary>
        /// Only rights of type 220 or 110 are checked against the object's rights; every other type
        /// yields false.
        /// </summary>
        public bool IsAccessRightContainOwner
        {
            get
            {
                bool res = false;
                if (m_AccessRight.TypeID == 220 || m_AccessRight.TypeID == 110)
                {
                    res = checkRoleOnUsingCurrentRole();
                }

                return res;
            }
        }

        /// <summary>
        /// Loads the object with this right's ID as type 220 and takes AllRights from it as an
        /// RUserRole if it is one, otherwise as an RUser. The result is true when any of those
        /// rights links to a type-110 object whose id equals MainOwnerID.
        /// </summary>
        private bool checkRoleOnUsingCurrentRole()
        {
            m_AccessRightObject = RBusinessObjectFactory.Current.GetObject(AccessRight.ID, 220L);
            System.Collections.Generic.List<RObjectAccessRight> list = m_AccessRightObject is RUserRole ? (m_AccessRightObject as RUserRole).AllRights as System.Collections.Generic.List<RObjectAccessRight> : (m_AccessRightObject as RUser).AllRights as System.Collections.Generic.List<RObjectAccessRight>;
            return list.FirstOrDefault(cur => cur.LinkedObjectTypeID == 110 && cur.LinkedObjectID == m_AccessRight.MainOwnerID) != null;
        }

        /// <summary>
        /// Editable only when the right neither comes from a role nor contains its own main owner.
        /// The setter ignores its value and only raises a notification, which makes bindings
        /// re-read the getter.
        /// </summary>
        public bool IsAccessRightEnabled
        {
            get
            {
                return !IsRoleAccesRight && !IsAccessRightContainOwner;
            }
            set
            {
                RaisePropertyChanged(() => IsAccessRightEnabled);
            }
        }

        public string OwnerRolesIDs
        {
            get { return AccessRight.OwnerRolesIDs; }
            set
            {
                AccessRight.OwnerRolesIDs = value;
                RaisePropertyChanged(() => OwnerRolesIDs);
            }
        }

        public bool IsDirectAccessRigthChanged
        {
            get { return m_IsDirectAccessRigthChanged; }
            set { m_IsDirectAccessRigthChanged = value; }
        }

        /// <summary>
        /// Each read re-syncs the role list with the shared dictionary before returning it.
        /// </summary>
        public ObservableCollection<RUserRole> OwnerRoles
        {
            get
            {
                OwnerRolesInitialize();
                bool isLast = false;
                try
                {
                    // A checked role that is not yet listed is added only if its own rights
                    // include one linked to this right's TypeID and ID. An unchecked role that is
                    // listed is removed, and its id is dropped from OwnerRolesIDs.
                    foreach (System.Collections.Generic.KeyValuePair<RUserRole, bool> current in  m_RolesAccessRightsChangesDictionary)
                    {
                        if (current.Value && !m_OwnerRoles.Contains(current.Key))
                        {
                            System.Collections.Generic.List<RObjectAccessRight> tempCurrent = current.Key.AllRights as System.Collections.Generic.List<RObjectAccessRight>;
                            if (tempCurrent.FirstOrDefault(cur => cur.LinkedObjectTypeID == TypeID && cur.LinkedObjectID == ID) != null)
                            {
                                m_OwnerRoles.Add(current.Key);
                                addStringOwnerRole(current.Key.ID);
                                IsRoleAccesRight = true;
                            }
                        }
                        if (!current.Value && m_OwnerRoles.Contains(current.Key))
                        {
                            m_OwnerRoles.Remove(current.Key);
                            removeStringOwnerRole(current.Key.ID);

                            // When the last role goes, the role flag is cleared. For types other
                            // than 110 access is also switched off here, before the restore below.
                            if (m_OwnerRoles.Count == 0)
                            {
                                IsRoleAccesRight = false;
                                isLast = true;
                                if (TypeID != 110)
                                {
                                    IsAccessEnabled = false;
                                }
                            }
                        }
                    }
                }
                catch (System.Exception)
                {
                }

                // After the last role is removed, the access flag falls back to the direct-access
                // flag; for type 110 this happens without notification. Example: type 220, sole
                // role unchecked, DirectAccessEnabledFlag true gives IsAccessEnabled false, then
                // true.
                if (isLast)
                {
                    if (TypeID == 110)
                    {
                        IsAccessEnabledWithoutRaise = AccessRight.DirectAccessEnabledFlag;
                    }
                    else
                    {
                        IsAccessEnabled = AccessRight.DirectAccessEnabledFlag;
                    }
                }

                // For types other than 110, any remaining owner role forces access on.
                if (m_OwnerRoles.Count > 0 && TypeID != 110)
                {
                    IsAccessEnabled = true;
                }

                return m_OwnerRoles;
            }
            set
            {
                m_OwnerRoles = value;
                RaisePropertyChanged(() => OwnerRoles);
            }
        }

        /// <summary>
        /// True for 220 and 110 rights whose main owner appears among the owner roles. Reading it
        /// runs the OwnerRoles sync.
        /// </summary>
        public bool IsAccessRightNeedToRemoveForRemoveCycleDependency
        {
            get
            {
                bool result = (TypeID == 220 || TypeID == 110) &&
                                OwnerRoles.FirstOrDefault(cur => cur.ID == AccessRight.MainOwnerID) != null;
                return result;
            }
        }

        public bool IsDirectAccessEnabled
        {
            // With owner roles, the value shows the stored direct flag; with none, it shows
            // overall access. Example: one role, direct flag false, access true gives false.
            get { return (AccessRight.DirectAccessEnabledFlag && OwnerRoles.Count > 0) || (IsAccessEnabled && OwnerRoles.Count == 0); }
            set
            {
                AccessRight.DirectAccessEnabledFlag = value;
                // This toggles rather than sets, so two edits bring the marker back to false.
                IsDirectAccessRigthChanged = !IsDirectAccessRigthChanged;
                RaisePropertyChanged(() => IsDirectAccessEnabled);
            }
        }

        public bool IsDirectAccessRightEnabled
        {
            // Direct access can be edited only while at least one role grants the right.
            get { return OwnerRoles.Count > 0; }
            set
            {
                RaisePropertyChanged(() => IsDirectAccessRightEnabled);
            }
        }

        /// <summary>
        /// Looks up the owners listed for role.ID and checks whether MainOwnerID is among them.
        /// FirstOrDefault returns 0 when nothing matches, so a MainOwnerID of 0 always counts as
        /// not found.
        /// </summary>
        private bool checkOnContainsRoleInInnerRolesList(RUserRole role)
        {
            System.Collections.Generic.List<decimal> roles = m_RolesOwnersDictionary.Keys.Contains(role.ID)
                                                                 ? m_RolesOwnersDictionary[role.ID]
                                                                 : null;
            return roles != null && 
                        roles.FirstOrDefault(cur => cur == AccessRight.MainOwnerID)
                                   != 0;
        }

        /// <summary>
        /// Для табов объектов, чьи владельцы в данный момент добавлены в права доступа
        /// </summary>
        public ObservableCollection<RUserRole> OwnerRolesForOwners
        {
            get
            {
                OwnerRolesInitialize();
                
                // The role flag is saved so a change caused by the loop can be detected
                // afterwards.
                bool wasRoleAccess = IsRoleAccesRight;
                
                foreach (System.Collections.Generic.KeyValuePair<RUserRole, bool> current in m_RolesAccessRightsChangesDictionary)
                {
                    // A checked role is added only if its inner owners list contains this right's
                    // main owner. Access is then turned on without notification.
                    if (current.Value && !m_OwnerRoles.Contains(current.Key) 
                        && checkOnContainsRoleInInnerRolesList(current.Key))
                    {
                        m_OwnerRoles.Add(current.Key);
                        addStringOwnerRole(((current.Key)).ID);
                        IsRoleAccesRight = true;
                        IsAccessEnabledWithoutRaise = true;
                    }
                    if (!current.Value && m_OwnerRoles.Contains(current.Key))
                    {
                        m_OwnerRoles.Remove(current.Key);
                        removeStringOwnerRole(((current.Key)).ID);

                        // On the last removal, access falls back to the direct flag. If the right
                        // becomes editable, wasRoleAccess is reset so the dictionary update below
                        // is skipped.
                        if (m_OwnerRoles.Count == 0)
                        {
                            IsAccessEnabled = AccessRight.DirectAccessEnabledFlag;
                            IsRoleAccesRight = false;
                            if (IsAccessRightEnabled)
                            {
                                wasRoleAccess = false;
                            }
                        }
                    }
                }

                // When the main owner is a role and the role flag changed, that role's entry in
                // the shared dictionary is replaced with the new flag, so other rows see it.
                // Remove comes first because Add throws on an existing key.
                if (AccessRight.MainOwnerTypeID == 110 && AccessRight.MainOwnerTypeName == "Роль (набор прав доступа)" 
                    && wasRoleAccess != IsRoleAccesRight)
                {
                    RUserRole role = RBusinessObjectFactory.Current.GetObject(AccessRight.MainOwnerID, RObjectStandardTypes.EmployeeRole) as RUserRole;
                    m_RolesAccessRightsChangesDictionary.Remove(role);
                    m_RolesAccessRightsChangesDictionary.Add(role, IsRoleAccesRight);
                }

                // With no pending role changes, any owner role turns access on.
                if (m_RolesAccessRightsChangesDictionary.Count == 0 && m_OwnerRoles.Count > 0)
                {
                    IsAccessEnabled = true;
                }

                // Drops owner roles whose own row in RightsCollection is granted via roles but is
                // not directly enabled. Reading that row's IsObjectDirectAccessEnabled runs its
                // own OwnerRolesForOwners getter.
                if (RightsCollection != null)
                {
                    for (int i = 0; i < m_OwnerRoles.Count; i++)
                    {
                        RVisualPotentialAccessRight roleRight =
                             RightsCollection.FirstOrDefault(cur => cur.AccessRight.MainOwnerID == m_OwnerRoles[i].ID && cur.AccessRight.MainOwnerTypeID == 110 && cur.AccessRight.MainOwnerTypeName == "Роль (набор прав доступа)");
                        if (roleRight != null
                            && roleRight.IsRoleAccesRight
                            && !roleRight.IsObjectDirectAccessEnabled)
                        {
                            m_OwnerRoles.Remove(m_OwnerRoles[i]);

                            // This steps back after a removal so the next item is not skipped.
                            // Example: [A,B] with A removed at i=0 gives i=-1, then i=0 checks B.
                            i--;
                        }
                    }

                }

                if (m_OwnerRoles.Count > 0)
                {
                    IsAccessEnabled = true;
                }

                return m_OwnerRoles;
            }
            // Ignores the value and only raises a notification so bindings re-read the getter.
            set
            {
                RaisePropertyChanged(() => OwnerRolesForOwners);
            }
        }

        /// <summary>
        /// Set by the owner to the full list of rows. While it is null, the pruning step in
        /// OwnerRolesForOwners is skipped.
        /// </summary>
        public ObservableCollection<RVisualPotentialAccessRight> RightsCollection
        {
            get 
            { 
                return m_RightsCollection; 
            }
            set
            { 
                m_RightsCollection = value; 
            }
        }

        protected System.Windows.Input.ICommand m_CheckUncheckDirectAccessRightCommand;
        public System.Windows.Input.ICommand CheckUncheckDirectAccessRightCommand
        {
            get { return m_CheckUncheckDirectAccessRightCommand; }
            set 
            {
                m_CheckUncheckDirectAccessRightCommand = value;
                RaisePropertyChanged(() => CheckUncheckDirectAccessRightCommand); 
            }
        }

        protected bool m_IsChanged;
        public bool IsChanged
        {
            get { return m_IsChanged; }
            set { m_IsChanged = value; }
        }

        /// <summary>
        /// Sets the flag without notification and toggles IsChanged, so two calls leave IsChanged
        /// as it was.
        /// </summary>
        public void SetIsAccessEnabled(bool val)
        {
            m_AccessRight.Flag = val;
            IsChanged = !IsChanged;
        }

        public bool IsObjectDirectAccessEnabled
        {
            // Same rule as IsDirectAccessEnabled but uses OwnerRolesForOwners, whose sync may run
            // twice in one read.
            get { return (AccessRight.DirectAccessEnabledFlag && OwnerRolesForOwners.Count > 0) || (IsAccessEnabled && OwnerRolesForOwners.Count == 0); }
            set
            {
                AccessRight.DirectAccessEnabledFlag = value;
                IsDirectAccessRigthChanged = !IsDirectAccessRigthChanged;
                RaisePropertyChanged(() => IsObjectDirectAccessEnabled);
            }
        }

        public bool IsObjectDirectAccessRightEnabled
        {
            get { return OwnerRolesForOwners.Count > 0; }
            set
            {
                RaisePropertyChanged(() => IsObjectDirectAccessRightEnabled);
            }
        }

        /// <summary>
        /// Splits on '^', removes the id's text and joins again. Example: "3^7^9" without 7 gives
        /// "3^9". The match is on exact text from decimal.ToString.
        /// </summary>
        private void removeStringOwnerRole(decimal ID)
        {
            System.Collections.Generic.List<string> ids = OwnerRolesIDs.Split(new[] { '^' }, System.StringSplitOptions.RemoveEmptyEntries).ToList();
            
            ids.Remove(ID.ToString());

            OwnerRolesIDs = string.Join("^", ids);
        }

        /// <summary>
        /// Adds the id only if its text is not already present. Example: "3^9" plus 7 gives
        /// "3^9^7". Empty entries are dropped, so an empty string plus 7 gives "7".
        /// </summary>
        private void addStringOwnerRole(decimal ID)
        {
            System.Collections.Generic.List<string> ids = OwnerRolesIDs.Split(new[] { '^' }, System.StringSplitOptions.RemoveEmptyEntries).ToList();
            
            if(!ids.Contains(ID.ToString()))
            {
                ids.Add(ID.ToString());
            }

            OwnerRolesIDs = string.Join("^", ids);
        }

        /// <summary>
        /// Runs its body only once, while the list is still null. Each stored id is parsed and
        /// loaded as an employee role, and it is skipped when the dictionary marks a role with that
        /// id as unchecked.
        /// </summary>
        private void OwnerRolesInitialize()
        {
            if (m_OwnerRoles == null)
            {
                m_OwnerRoles = new ObservableCollection<RUserRole>();

                System.Collections.Generic.List<string> roles = OwnerRolesIDs.Split(new[] { '^' }, System.StringSplitOptions.RemoveEmptyEntries).ToList();
                
                if(roles.Count > 0)
                {
                    foreach (string id in roles)
                    {
                        RUserRole tempRole = RBusinessObjectFactory.Current.GetObject(decimal.Parse(id), RObjectStandardTypes.EmployeeRole) as RUserRole;
                        
                        System.Collections.Generic.KeyValuePair<RUserRole, bool>? res = m_RolesAccessRightsChangesDictionary.FirstOrDefault(cur => cur.Key.ID == decimal.Parse(id) && cur.Value == false);
                        // When no entry matches, FirstOrDefault yields a default pair with a null
                        // key, which means the role is kept.
                        if (res.Value.Key == null)
                        {
                            m_OwnerRoles.Add(tempRole);
                        }
                    }

                    // If ids were stored but none survive, both the role flag and access are
                    // cleared. An empty id string leaves both flags unchanged.
                    if (m_OwnerRoles.Count == 0)
                    {
                        IsRoleAccesRight = false;
                        IsAccessEnabled = false;
                    }
                }
            }
        }
    }
}
