/*
 * Base for typed tune object collections read through one collection procedure, which receives the
 * type ID as its POBTP parameter; the parameterless constructor leaves TypeID at zero.
 */
using QUARATOR.Core;
using QUARATOR.Common;

namespace QUARATOR.TypeManager.Business
{
    #region readcollection
    [RReadCollection("TUNE_OBJECTS.GetTuneDocsCRS", ColID = "P15OBID", ColTypeID = "P15OBTP", AutoAddErrorParam = false)]
    #endregion
    public abstract class RTuneObjectCollection<T> : RObjectCollection<T> where T: RTuneObject
    {        
        decimal _TypeID;

        public RTuneObjectCollection() : base() { }

        public RTuneObjectCollection(decimal typeId)            
        {
            _TypeID = typeId;
        }

        [RServiceProperty("POBTP")]
        public decimal TypeID
        {
            get { return _TypeID; }
        }
    }
}
