/*
 * Models the group that holds DLL components and names itself "DLL" during initialization. Its
 * children are loaded through the root-components service for its type ID. There are two ways to
 * add children: create one blank component, or auto-fill from a semicolon-separated list of file
 * names. Auto-filling adds only names the group does not already contain.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager.Core;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.TypeManager.SystemComponent.Internal.Service;

namespace QUARATOR.Business.TypeManager.SystemComponent
{
    /// <summary>
    /// Группа типовых объектов системы (ITypicalSystemComponent), набор DLLs
    /// </summary>
    [Serializable]
    class RTypicalDLLsGroup : RTypicalSystemComponentGroup
    {
        protected internal RTypicalDLLsGroup(bool editMode)
            : base(editMode)
        {
            /* Nothing. */
        }

        internal RTypicalDLLsGroup()
            : base(false)
        {
            /* Nothing. */
        }
        protected override void Initialize()
        {
            base.Initialize();
            this.SetTypeID(RObjectStandardTypes.TypicalDLLsGroup);
            this.Name = "DLL";
        }
        /// <summary>
        /// Set to true because VirtAutoFillSubComponets is overridden below; the base
        /// implementation throws.
        /// </summary>
        public override bool CanAutoFilling
        {
            get
            {
                return true;
            }
        }
        public override bool IsDLL { get { return true; } }
        protected override RCollectionServiceAdapter VirtGetChildrenLoadServiceAdapter()
        {
            return new RRootComponentsLoadService(RObjectStandardTypes.TypicalDLLsGroup);
        }
        /// <summary>
        /// Here the second argument is a list of file names, and the provider is not used. Example:
        /// with "a.dll" already in the group, "a.dll;b.dll" adds only a new "b.dll". Empty segments
        /// from ";;" or a trailing ";" are not skipped. A null argument throws before anything is
        /// added.
        /// </summary>
        protected override void VirtAutoFillSubComponets(IRSaveProvider provider, string serializedFileNames)
        {
            string[] serFileNames = serializedFileNames.Split(';');
            ICollection<ITypicalSystemComponent> subComponents = this.SubComponents;
            foreach (string item in serFileNames)
            {
                ITypicalSystemComponent it = this.SubComponents.FindByName(item);
                if (it == null)
                {
                    // Each new component is marked new and standard, and takes the file name as
                    // its name.
                    RTypicalDLLComponent nc = new RTypicalDLLComponent();
                    nc.New = true;
                    nc.IsStandard = true;
                    nc.Name = item;
                    subComponents.Add(nc);
                }
            }
        }
        /// <summary>
        /// Builds a blank standard component named "&lt;Новый&gt;", adds it to this group and
        /// returns it so the caller can edit it.
        /// </summary>
        protected override ITypicalSystemComponent VirtCreateNewComponent()
        {
            RTypicalDLLComponent ret = new RTypicalDLLComponent();
            ret.New = true;
            ret.IsStandard = true;
            ret.Name = "<Новый>";
            this.SubComponents.Add(ret);
            return ret;
        }
    }
}
