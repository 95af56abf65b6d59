/*
 * Describes a database-table component. Initialization gives it the standard database-table type,
 * it reports itself as a read-only database table, and it keeps a temporary marker as one bit of
 * the shared component flags.
 */
using System;
using System.Linq.Expressions;

using QUARATOR.Business.TypeManager.SystemComponent.Internal.Service;
using QUARATOR.Common;
using QUARATOR.Core;
 
namespace QUARATOR.Business.TypeManager.SystemComponent
{
    internal class RTypicalDatabaseTableComponent :
        RTypicalSystemComponent
        , ITypicalDatabaseTableComponent
    {
        #region constructors
        /// <summary>
        /// Base setup runs first, and the type ID is assigned after it.
        /// </summary>
        protected override void Initialize()        
        {
 	        base.Initialize();
            SetTypeID(RObjectStandardTypes.DatabaseTable);
        }

        protected internal RTypicalDatabaseTableComponent(bool editMode) : 
            base(editMode) { }

        public RTypicalDatabaseTableComponent() : base() { }
        #endregion      

        /// <summary>
        /// Returns an empty collection without querying the database, so a table lists no child
        /// components; the base SubComponents getter caches this result.
        /// </summary>
        protected override RTypicalSystemComponentCollection VirtGetSubComponents()
        {
            return new RTypicalSystemComponentCollection();            
        }

        public bool IsTemporary 
        {
            get 
            {
                return BitUtility.BitGet(Flags, RComponentFlags.Temporary);
                
            }
            // Sets or clears only the Temporary bit and leaves the other flag bits as they are;
            // notifications are raised for Flags, through its setter, and for IsTemporary.
            internal set
            {
                Flags = BitUtility.SetFlag(Flags, RComponentFlags.Temporary, value);
                NotifyPropertyChanged(() => IsTemporary);
            }
        }        

        public override bool IsDatabaseTable
        {
            get { return true; }
        }
      
        public override bool IsReadOnly
        {
            get
            {
                return true;
            }
        }
    }    
}
