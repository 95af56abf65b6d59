/*
 * Models the group of database tables and views, shown as letter sub-groups. Loaded table
 * components are regrouped by the upper-cased first letter of their names into
 * RTypicalDatabaseTableNameGroup instances. Auto-filling reads table rows from a load service and
 * adds each table not yet present, creating its letter group when needed. Manual addition is
 * reported as not allowed, though VirtCreateNewComponent still puts a blank table directly under
 * the group.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Business.TypeManager.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.TypeManager.SystemComponent.Internal.Service;

namespace QUARATOR.Business.TypeManager.SystemComponent
{
    /// <summary>
    /// Группа типовых объектов системы (ITypicalSystemComponent), набор таблиц и представлений
    /// </summary>
    [Serializable]
    class RTypicalDatabaseTablesGroup : RTypicalSystemComponentGroup
    {
        protected internal RTypicalDatabaseTablesGroup(bool editMode)
            : base(editMode)
        {
            /* Nothing. */
        }

        internal RTypicalDatabaseTablesGroup()
            : base(false)
        {
            /* Nothing. */
        }
        protected override void Initialize()
        {
            base.Initialize();
            this.SetTypeID(RObjectStandardTypes.TypicalDatabaseTablesGroup);
            this.Name = "Таблицы базы данных";
        }
        public override bool IsDatabaseTable { get { return true; } }
        public override bool IsCanAddChild
        {
            get
            {
                return false;
            }
        }
        protected override RCollectionServiceAdapter VirtGetChildrenLoadServiceAdapter()
        {
            return new RRootComponentsLoadService(RObjectStandardTypes.TypicalDatabaseTablesGroup);
        }
        /// <summary>
        /// The blank table goes straight into this group, not into a letter group.
        /// </summary>
        protected override ITypicalSystemComponent VirtCreateNewComponent()
        {
            RTypicalDatabaseTableComponent ret = new RTypicalDatabaseTableComponent();
            ret.New = true;
            ret.IsStandard = true;
            ret.Name = "<Новый>";
            this.SubComponents.Add(ret);
            return ret;
        }
        public override bool CanAutoFilling
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// baseCreator is handed to the load service, and the provider supplies the reader. The
        /// reader is disposed when the loop ends or an exception escapes.
        /// </summary>
        protected override void VirtAutoFillSubComponets(IRSaveProvider provider, string baseCreator)
        {
            ICollection<ITypicalSystemComponent> subComponents = this.SubComponents;
            RAutoFillTablesLoadService svc = new RAutoFillTablesLoadService(baseCreator);
            using (IRDataReader reader = svc.GetDataReader(provider))
            {
                while (reader.Read())
                {
                    // An empty table name makes the first-letter Substring below throw.
                    string name = Convert.ToString(reader["TABLE_NAME"]);
                    string description = Convert.ToString(reader["COMMENTS"]);
                    string isTemporary = Convert.ToString(reader["TEMPORARY"]);
                    // The letter group is found by its letter and the table is looked up within it.
                    string groupName = name.Substring(0, 1).ToUpper();
                    RTypicalDatabaseTableNameGroup nameGroup = this.SubComponents.FindByName(groupName) as RTypicalDatabaseTableNameGroup;
                    // When the letter group does not exist yet, the table counts as absent and no
                    // search is made.
                    ITypicalSystemComponent item = nameGroup == null ? null : nameGroup.SubComponents.FindByName(name);
                    if (item == null)
                    {
                        RTypicalDatabaseTableComponent nc = new RTypicalDatabaseTableComponent();
                        nc.New = true;
                        nc.Name = name;
                        nc.Description = description;
                        nc.IsStandard = true;
                        // Only the exact value "Y" marks the table as temporary; any other value,
                        // empty included, gives false.
                        nc.IsTemporary = isTemporary == "Y";
                        if (nameGroup == null)
                        {
                            nameGroup = new RTypicalDatabaseTableNameGroup(groupName);
                            // The new group's ID is one past the current number of top-level
                            // children; with 3 letter groups present, the next one gets ID 4.
                            nameGroup.ID = subComponents.Count + 1;
                            subComponents.Add(nameGroup);
                        }
                        nameGroup.SubComponents.Add(nc);
                    }
                }
            }
        }
        /// <summary>
        /// Wraps the loaded components in letter groups, in the order each letter is first seen.
        /// Example: Accounts, Users and addresses give group A (ID 1) holding Accounts and
        /// addresses, then group U (ID 2) holding Users. The returned collection holds only the
        /// letter groups, so the tables sit one level down.
        /// </summary>
        protected override RTypicalSystemComponentCollection VirtGetSubComponents()
        {
            // 40 is only the initial capacity; more groups still fit.
            Dictionary<string, RTypicalDatabaseTableNameGroup> nameGroups = new Dictionary<string, RTypicalDatabaseTableNameGroup>(40);
            decimal ngID = 1;
            RTypicalSystemComponentCollection source = base.VirtGetSubComponents();
            RTypicalSystemComponentCollection ret = new RTypicalSystemComponentCollection();
            foreach (ITypicalSystemComponent item in source)
            {
                RTypicalDatabaseTableNameGroup nameGroup = null;
                // An empty or null component name throws here.
                string groupName = item.Name.Substring(0, 1).ToUpper();
                if (!nameGroups.TryGetValue(groupName, out nameGroup))
                {
                    nameGroup = new RTypicalDatabaseTableNameGroup(groupName);
                    nameGroup.ID = ngID;
                    nameGroups.Add(groupName, nameGroup);
                    ret.Add(nameGroup);
                    ngID++;
                }
                nameGroup.SubComponents.Add(item);
            }
            return ret;
        }
    }
}
