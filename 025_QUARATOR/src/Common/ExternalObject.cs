/*
 * Base class for objects with no storage of their own: every load, XML load, save and delete
 * override is empty, so those calls do nothing. RExternalAgree only adds a fixed type ID.
 */
using System.Xml;
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.Common
{
    public abstract class RExternalObject : RObject
    {
        public RExternalObject()
        {}
        protected override void VirtLoad(IRSaveProvider provider)
        { }
        protected override void VirtLoad(IDataRecord rec)
        { }
        protected override void VirtLoadFromXML(XmlNode node)
        { }
        protected override void VirtSave(IRSaveProvider pConnection)
        { }
        protected override void VirtDelete(IRSaveProvider provider)
        { }
    }

    public class RExternalAgree : RExternalObject
    {
        #region Class implementation
        public RExternalAgree()
            : base()
        { }
        protected override void Initialize()
        {            
            // The type ID is set before base initialization runs, the reverse of the order
            // RCutOfHistory uses.
            SetTypeID(1169); 
            base.Initialize();
        }

        protected override void VirtSave(IRSaveProvider pConnection)
        { }
        #endregion
    }
}
