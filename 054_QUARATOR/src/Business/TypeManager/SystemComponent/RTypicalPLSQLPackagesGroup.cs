/*
 * Models the group of PL/SQL packages. Its children are loaded through the root-components service
 * for its type ID. Manual addition is reported as not allowed, while auto-filling is available.
 * Auto-filling reads OBJECT_NAME rows from a package load service and adds a new standard package
 * component for each name the group does not contain.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager.Core;
using QUARATOR.Business.TypeManager.SystemComponent.Internal.Service;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.TypeManager.SystemComponent
{
    /// <summary>
    /// Группа типовых объектов системы (ITypicalSystemComponent), набор пакетов PL/SQL
    /// </summary>
    [Serializable]
    class RTypicalPLSQLPackagesGroup : RTypicalSystemComponentGroup
    {
        protected internal RTypicalPLSQLPackagesGroup(bool editMode)
            : base(editMode)
        {
            /* Nothing. */
        }

        internal RTypicalPLSQLPackagesGroup()
            : base(false)
        {
            /* Nothing. */
        }
        protected override void Initialize()
        {
            base.Initialize();
            this.SetTypeID(RObjectStandardTypes.TypicalPLSQLPackagesGroup);
            this.Name = "PL/SQL пакеты";
        }
        public override bool IsPLSQLPackage { get { return true; } }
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
                return true;
            }
        }
        protected override RCollectionServiceAdapter VirtGetChildrenLoadServiceAdapter()
        {
            return new RRootComponentsLoadService(RObjectStandardTypes.TypicalPLSQLPackagesGroup);
        }
        /// <summary>
        /// Creates a blank package named "&lt;Новый&gt;", marked new and standard, and adds it to
        /// the group before returning it.
        /// </summary>
        protected override ITypicalSystemComponent VirtCreateNewComponent()
        {
            RTypicalPLSQLPackageComponent ret = new RTypicalPLSQLPackageComponent();
            ret.New = true;
            ret.IsStandard = true;
            ret.Name = "<Новый>";
            this.SubComponents.Add(ret);
            return ret;
        }
        /// <summary>
        /// baseCreator is handed to the load service, and the provider supplies the reader. The
        /// reader is disposed when the loop ends or an exception escapes. Packages FindByName
        /// already finds are left untouched, so they keep their state.
        /// </summary>
        protected override void VirtAutoFillSubComponets(IRSaveProvider provider, string baseCreator)
        {
            ICollection<ITypicalSystemComponent> subComponents = this.SubComponents;
            RAutoFillPLSQLPackagesLoadService svc = new RAutoFillPLSQLPackagesLoadService(baseCreator);
            string curName;
            using (IRDataReader reader = svc.GetDataReader(provider))
            {
                while (reader.Read())
                {
                    curName = Convert.ToString(reader["OBJECT_NAME"]);
                    ITypicalSystemComponent item = this.SubComponents.FindByName(curName);
                    if (item == null)
                    {
                        RTypicalPLSQLPackageComponent nc = new RTypicalPLSQLPackageComponent();
                        nc.New = true;
                        nc.IsStandard = true;
                        nc.Name = curName;
                        subComponents.Add(nc);
                    }
                }
            }
        }
    }
}
