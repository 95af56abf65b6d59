/*
 * Models the group named "Продукты" that holds deployment products. Its children are loaded
 * through the root-components service for its type ID, and new products are created as blank
 * standard entries added to the group. It keeps the base defaults, so children can be added by
 * hand and auto-filling is reported as unavailable.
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
    /// Группа типовых объектов системы (ITypicalSystemComponent), набор продуктов развертывания.
    /// </summary>
    [Serializable]
    class RTypicalDeploymentProductsGroup : RTypicalSystemComponentGroup
    {
        protected internal RTypicalDeploymentProductsGroup(bool editMode)
            : base(editMode)
        {
            /* Nothing. */
        }

        internal RTypicalDeploymentProductsGroup()
            : base(false)
        {
            /* Nothing. */
        }
        protected override void Initialize()
        {
            base.Initialize();
            this.SetTypeID(RObjectStandardTypes.TypicalDeploymentProductsGroup);
            this.Name = "Продукты";
        }
        public override bool IsDeploymentProduct { get { return true; } }
        protected override RCollectionServiceAdapter VirtGetChildrenLoadServiceAdapter()
        {
            return new RRootComponentsLoadService(RObjectStandardTypes.TypicalDeploymentProductsGroup);
        }
        /// <summary>
        /// The new product is added to this group before it is returned, so the caller receives an
        /// item already in the collection.
        /// </summary>
        protected override ITypicalSystemComponent VirtCreateNewComponent()
        {
            RTypicalDeploymentProductComponent ret = new RTypicalDeploymentProductComponent();
            ret.New = true;
            ret.IsStandard = true;
            ret.Name = "<Новый>";
            this.SubComponents.Add(ret);
            return ret;

        }
    }
}
