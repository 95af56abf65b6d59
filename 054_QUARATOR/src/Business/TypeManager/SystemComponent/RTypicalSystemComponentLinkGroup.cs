/*
 * A tree node that stands for one component type among a component's links; it takes its name and
 * ID from that type and exposes the type again through TypeDeclaration.
 */
using QUARATOR.Core;
using QUARATOR.Business.Core;
using QUARATOR.TypeManager;

namespace QUARATOR.Business.TypeManager.SystemComponent
{
    internal class RTypicalSystemComponentLinkGroup : RMetadataObject
    {
        public RTypicalSystemComponentLinkGroup(IType owner)
            : base(owner)
        {
            // The name and ID mirror the type, so groups in the link tree sort by the type's name.
            Name = owner.Name;
            SetID(owner.ID);
        }

        #region RBaseObject implemantation

        protected override void Initialize()
        {
            base.Initialize();
            _IsLoad = true;
        }

        public bool IsGroup
        {
            get { return true; }
        }

        public IType TypeDeclaration
        {
            get
            {
                // Casts OwnedObject back to IType, for use by the Is* flags and for matching links
                // in the link collection.
                return (IType)OwnedObject;
            }
        }

        /// <summary>
        /// Each flag is true when the group's type ID equals that standard type value, which lets
        /// callers tell groups of tables, packages, DLLs and other kinds apart.
        /// </summary>
        public virtual bool IsDatabaseTable { get { return TypeDeclaration.ID == (decimal)RObjectStandardTypes.DatabaseTable; } }
        protected override bool IsStandardOwners { get { return true; } }
        public virtual bool IsDatabaseType { get { return TypeDeclaration.ID == (decimal)RObjectStandardTypes.DatabaseType; } }
        public virtual bool IsPLSQLPackage { get { return TypeDeclaration.ID == (decimal)RObjectStandardTypes.PLSQLPackage; } }
        public virtual bool IsDLL { get { return TypeDeclaration.ID == (decimal)RObjectStandardTypes.DLL; } }
        public virtual bool IsTypicalPhase { get { return TypeDeclaration.ID == (decimal)RObjectStandardTypes.TypicalPhase; } }
        public virtual bool IsTypicalOperation { get { return TypeDeclaration.ID == (decimal)RObjectStandardTypes.TypicalOperation; } }
        public virtual bool IsDeploymentProduct { get { return TypeDeclaration.ID == (decimal)RObjectStandardTypes.DeploymentProduct; } }
        public virtual bool IsSubsystem { get { return TypeDeclaration.ID == (decimal)RObjectStandardTypes.Subsystem; } }

        #endregion
    }
}
