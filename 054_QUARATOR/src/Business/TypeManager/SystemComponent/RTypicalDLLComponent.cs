/*
 * Defines the leaf component for one DLL. It sets its own type ID during initialization and
 * reports itself as a DLL. It declares a dependency only on components of its own type and always
 * has an empty child collection. The DLL group creates these components, one at a time as a blank
 * entry or from a list of file names.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager.Core;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.TypeManager.SystemComponent
{
    /// <summary>
    /// Типовая обьект системы, реализующий прикладное ядро (DLL).
    /// </summary>
    [Serializable]
    class RTypicalDLLComponent : RTypicalSystemComponent
    {
        #region Constructors

        /// <summary>
        /// Passes the edit mode straight to the base component; nothing else is set here.
        /// </summary>
        protected internal RTypicalDLLComponent(bool editMode)
            : base(editMode)
        {
            /* Nothing. */
        }

        public RTypicalDLLComponent()
        {
            /* Nothing. */
        }
        #endregion
        #region HelperMethods
        /// <summary>
        /// Base initialization runs first and the type ID is set afterwards, so this type's ID is
        /// the one in effect once initialization is done.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            this.SetTypeID(RObjectStandardTypes.TypicalDLLComponent);
        }
        #endregion
        #region PublicProperties
        /// <summary>
        /// A new list is built on each read, so a caller that changes the returned list does not
        /// affect later reads.
        /// </summary>
        protected override ICollection<RObjectStandardTypes> DependsOnTypesCollection
        {
            get
            {
                return new List<RObjectStandardTypes>() {
                    RObjectStandardTypes.TypicalDLLComponent
                };
            }
        }
        public override bool IsDLL { get { return true; } }
        #endregion
        #region ProtectedMethods

        /// <summary>
        /// Always returns a fresh, empty collection, because a DLL component has no children of its
        /// own.
        /// </summary>
        protected override RTypicalSystemComponentCollection VirtGetSubComponents()
        {
            return new RTypicalSystemComponentCollection();
        }
        #endregion		
    }
}
