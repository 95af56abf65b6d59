/*
 * Models a component that belongs to a parent component. The parent is held in OwnedObject, and
 * its ID and type are saved as P18PRID and P18PRTP. When no parent object is set, the stored IDs
 * are returned, and CompoundComponent resolves the parent through the object factory on first use
 * and keeps it. A component also counts as deleted when its parent is deleted.
 */
using System.Linq.Expressions;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.TypeManager.SystemComponent
{
    internal abstract class RTypicalSystemCompoundComponent : RTypicalSystemComponent
    {
        private ITypicalSystemComponent m_OwnedObject;
        private decimal m_CompoundComponentID;
        private long m_CompoundComponentTypeID;

        /// <summary>
        /// The base constructor runs before the owner is assigned, so the stored parent IDs are
        /// copied from parentObject, or zeroed when it is null.
        /// </summary>
        protected RTypicalSystemCompoundComponent(ITypicalSystemComponent parentObject)
        {
            OwnedObject = parentObject;
        }

        protected RTypicalSystemCompoundComponent(ITypicalSystemComponent parentObject, bool editMode) : 
            base(editMode)
        {
            OwnedObject = parentObject;
        }

        protected RTypicalSystemCompoundComponent() : this(null) {}

        public override ITypicalSystemComponent CompoundComponent
        {
            get 
            {
                ITypicalSystemComponent co = OwnedObject;
                // Resolves the parent only when both stored IDs are non-zero; assigning the result
                // through OwnedObject syncs the stored IDs again.
                if (co == null && CompoundComponentID != 0 && CompoundComponentTypeID != 0)
                {
                    co = (ITypicalSystemComponent)RBusinessObjectFactory.Current.GetObject(CompoundComponentID, CompoundComponentTypeID);
                    OwnedObject = co;
                }
                return co;
            }
        }
        
        [RSavedProperty("P18PRID")]
        protected override decimal CompoundComponentID
        {
            // An attached owner takes precedence over the stored value, so the result follows the
            // parent's current ID, for example after the parent is inserted.
            get 
            {
                CheckLoad();
                if (OwnedObject == null)
                {                    
                    return m_CompoundComponentID;
                }
                return OwnedObject.ID; 
            }
            set { m_CompoundComponentID = value; }
        }

        [RSavedProperty("P18PRTP")]
        protected override long CompoundComponentTypeID
        {
            get
            {
                CheckLoad();
                if (OwnedObject == null)
                {
                    return m_CompoundComponentTypeID;
                }
                return OwnedObject.TypeID;
            }
            set { m_CompoundComponentTypeID = value; }
        }

        public ITypicalSystemComponent OwnedObject
        {
            get { return m_OwnedObject; }
            // Keeps the stored IDs in step with the owner; assigning null zeroes them, and that is
            // what VirtSave then writes for the parent.
            set 
            { 
                m_OwnedObject = value;
                if (m_OwnedObject != null)
                {
                    CompoundComponentID = m_OwnedObject.ID;
                    CompoundComponentTypeID = m_OwnedObject.TypeID;
                }
                else
                {
                    CompoundComponentID = 0;
                    CompoundComponentTypeID = 0;
                }
                NotifyPropertyChanged(() => OwnedObject);
            }
        }

        /// <summary>
        /// Counts as deleted when the component itself is deleted or its attached owner is; an
        /// owner that has not been resolved is not looked up here.
        /// </summary>
        protected override bool IsDeleted()
        {
            bool delete = base.IsDeleted();
            if (!delete && OwnedObject != null)
            {
                delete = OwnedObject.Deleted;
            }
            return delete;
        }
    }


}
