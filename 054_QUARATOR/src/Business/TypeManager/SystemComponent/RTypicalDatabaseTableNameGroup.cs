/*
 * Defines the letter sub-group that the tables group uses to split database tables by the first
 * letter of their names. It is built in memory with a name and no loaded children. It shares the
 * tables group's type ID and refuses both manual addition and auto-filling.
 */
using System;
using QUARATOR.Business.TypeManager.Core;
using QUARATOR.Core;
using QUARATOR.Business.TypeManager.SystemComponent.Internal.Service;

namespace QUARATOR.Business.TypeManager.SystemComponent
{
    /// <summary>
    /// Группа типовых объектов системы (ITypicalSystemComponent), набор таблиц и представлений !!!виртуальная группа!!!
    /// </summary>
    [Serializable]
    class RTypicalDatabaseTableNameGroup : RTypicalSystemComponentGroup
    {
        /// <summary>
        /// The name is upper-cased, so "a" and "A" give the same group name; a null name throws.
        /// </summary>
        protected internal RTypicalDatabaseTableNameGroup(string name)
            : base(false)
        {
            this.Name = name.ToUpper();
        }
        protected override void Initialize()
        {
            base.Initialize();
            // Reuses the tables group's type ID instead of having a type of its own.
            this.SetTypeID(RObjectStandardTypes.TypicalDatabaseTablesGroup);
        }
        public override bool IsDatabaseTable { get { return true; } }
        public override bool IsCanAddChild
        {
            get
            {
                return false;
            }
        }
        public override bool CanAutoFilling
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Returns an empty collection, since the tables group fills this group's SubComponents
        /// itself.
        /// </summary>
        protected override RTypicalSystemComponentCollection VirtGetSubComponents()
        {
            return new RTypicalSystemComponentCollection();
        }
    }
}
