/*
 * Models the group of database user-defined types. It loads its children through the
 * root-components service for its type ID. Auto-filling reads OBJECT_NAME rows from a type load
 * service and adds a new standard RTypicalDatabaseTypeComponent for each name the group does not
 * contain. Manual addition is reported as not allowed, though VirtCreateNewComponent still builds
 * a blank entry.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager.Core;
using QUARATOR.Business.TypeManager.SystemComponent.Internal.Service;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.TypeManager.SystemComponent
{
    /// <summary>
    /// Группа типовых объектов системы (ITypicalSystemComponent), набор типов базы данных (user defined type: EQ_OBJECT_TYPE)
    /// </summary>
    [Serializable]
    class RTypicalDatabaseTypesGroup : RTypicalSystemComponentGroup
    {
        protected internal RTypicalDatabaseTypesGroup(bool editMode)
            : base(editMode)
        {
            /* Nothing. */
        }

        internal RTypicalDatabaseTypesGroup()
            : base(false)
        {
            /* Nothing. */
        }
        protected override void Initialize()
        {
            base.Initialize();
            this.SetTypeID(RObjectStandardTypes.TypicalDatabaseTypesGroup);
            this.Name = "Типы базы данных";
        }
        public override bool IsDatabaseType { get { return true; } }
        public override bool IsCanAddChild
        {
            get
            {
                return false;
            }
        }
        protected override RCollectionServiceAdapter VirtGetChildrenLoadServiceAdapter()
        {
            return new RRootComponentsLoadService(RObjectStandardTypes.TypicalDatabaseTypesGroup);
        }
        /// <summary>
        /// The blank type is added to this group, marked new and standard, and returned to the
        /// caller for editing.
        /// </summary>
        protected override ITypicalSystemComponent VirtCreateNewComponent()
        {
            RTypicalDatabaseTypeComponent ret = new RTypicalDatabaseTypeComponent();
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
            RAutoFillTypesLoadService svc = new RAutoFillTypesLoadService(baseCreator);
            using (IRDataReader reader = svc.GetDataReader(provider))
            {
                while (reader.Read())
                {
                    string name = Convert.ToString(reader["OBJECT_NAME"]);
                    // Names FindByName already finds are left untouched, so existing components
                    // keep their state.
                    ITypicalSystemComponent item = this.SubComponents.FindByName(name);
                    if (item == null)
                    {
                        RTypicalDatabaseTypeComponent nc = new RTypicalDatabaseTypeComponent();
                        nc.New = true;
                        nc.Name = name;
                        nc.IsStandard = true;
                        subComponents.Add(nc);
                    }
                }
            }
        }
    }
}
