/*
 * Minimal business object that maps a CODE column to ID and a TEXT column to Name;
 * RTreeList_Collection uses it as its item type.
 */
namespace QUARATOR.External_System
{
    using QUARATOR.Business.Core;
    using QUARATOR.Common;

    [RSavedClassProperty("CODE", "CODE", "ID", SavedOraType = DbParameterType.Number)]
    [RSavedClassProperty("TEXT", "TEXT", "Name")]
    public class RSimpleObject : RBusinessObject
    {
        public RSimpleObject()
        {
        }
    }
}
