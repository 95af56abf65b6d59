/*
 * Address system name item whose inherited Name and ID are declared against NAME and CODE, plus a
 * FullName property.
 */
namespace QUARATOR.Business.Address
{
    using QUARATOR.Common;

    [RSavedClassProperty("NAME", "Name")]
    [RSavedClassProperty("CODE", "ID")]
    public class AddressSystemName : RObject
    {
        [RSavedProperty("t80clds")]
        public string FullName { get; set; }
        public AddressSystemName()
        {
        }
    }
}
