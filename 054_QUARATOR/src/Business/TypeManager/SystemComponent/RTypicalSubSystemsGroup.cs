/*
 * Models the group of subsystems and names itself during initialization. Its children are loaded
 * through the root-components service for its type ID, and new subsystems are created as blank
 * standard entries added to the group. Auto-filling keeps the base default, so it is reported as
 * unavailable.
 */
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager.Core;
using QUARATOR.Business.TypeManager.SystemComponent.Internal.Service;
using QUARATOR.Common;
using QUARATOR.Core;
using System;

namespace QUARATOR.Business.TypeManager.SystemComponent
{
    /// <summary>
    /// Группа типовых объектов системы (ITypicalSystemComponent), набор подсистем
    /// </summary>
    [Serializable]
    class RTypicalSubSystemsGroup : RTypicalSystemComponentGroup
    {
        protected internal RTypicalSubSystemsGroup(bool editMode)
            : base(editMode)
        {
            /* Nothing. */
        }

        internal RTypicalSubSystemsGroup()
            : base(false)
        {
            /* Nothing. */
        }
        protected override void Initialize()
        {
            base.Initialize();
            this.SetTypeID(RObjectStandardTypes.TypicalSubsystemsGroup);
            this.Name = "Подсистемы";
        }
        public override bool IsSubsystem { get { return true; } }
        protected override RCollectionServiceAdapter VirtGetChildrenLoadServiceAdapter()
        {
            return new RRootComponentsLoadService(RObjectStandardTypes.TypicalSubsystemsGroup);
        }
        /// <summary>
        /// The caller receives a component already added to this group, marked new and standard,
        /// with a placeholder name to be edited.
        /// </summary>
        protected override ITypicalSystemComponent VirtCreateNewComponent()
        {
            RTypicalSubSystemComponent ret = new RTypicalSubSystemComponent();
            ret.New = true;
            ret.IsStandard = true;
            ret.Name = "<Новая подсистема>";
            this.SubComponents.Add(ret);
            return ret;

        }
    }
}
