/*
 * Defines the leaf component for a deployment product. It sets its type ID during initialization
 * and reports itself as a deployment product. It has no children and declares dependencies on
 * subsystem components and on other deployment products.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.TypeManager.SystemComponent.Internal.Service;

namespace QUARATOR.Business.TypeManager.SystemComponent
{
    /// <summary>
    /// Типовой обьект системы, реализующий продукт развёртывания.
    /// </summary>
    [Serializable]
    class RTypicalDeploymentProductComponent : RTypicalSystemComponent
    {
        #region Constructors

        protected internal RTypicalDeploymentProductComponent(bool editMode)
            : base(editMode)
        {
            /* Nothing. */
        }

        public RTypicalDeploymentProductComponent()
        {
            /* Nothing. */
        }
        #endregion
        #region HelperMethods
        protected override void Initialize()
        {
            base.Initialize();
            this.SetTypeID(RObjectStandardTypes.TypicalDeploymentProductComponent);
        }
        #endregion
        #region PublicProperties
        public override bool IsDeploymentProduct { get { return true; } }
        #endregion
        #region ProtectedMethods

        /// <summary>
        /// Always returns a fresh, empty collection, because a product has no children.
        /// </summary>
        protected override RTypicalSystemComponentCollection VirtGetSubComponents()
        {
            return new RTypicalSystemComponentCollection();
        }

        /// <summary>
        /// Two dependency types are listed, subsystems and deployment products, and a new list is
        /// returned on each read.
        /// </summary>
        protected override ICollection<RObjectStandardTypes> DependsOnTypesCollection
        {
            get
            {
                return new List<RObjectStandardTypes>() {
                    RObjectStandardTypes.TypicalSubSystemComponent, 
					RObjectStandardTypes.TypicalDeploymentProductComponent
                };
            }
        }
        #endregion		
    }
}
