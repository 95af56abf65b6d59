/*
 * Keeps one loaded list of owner types in a static field and looks owner types up in it by ID.
 */
namespace QUARATOR.Business.Address
{
    using System.Linq;
    using QUARATOR.Common;

    [RReadCollection("ADRESS.GetOwnerTypes", ColID = "CODE")]
    public class OwnerTypes : RObjectCollection<OwnerType>
    {
        private static OwnerTypes _OwnerTypes;
        internal OwnerTypes()
        {            
            base.Load();
        }

        /// <summary>
        /// The list is built and loaded on the first call only; the static field keeps it, and
        /// every later call returns the same instance.
        /// </summary>
        public static OwnerTypes GetOwnerTypes()
        {
            if (_OwnerTypes == null)
            {
                _OwnerTypes = new OwnerTypes();
            }
            return _OwnerTypes;
        }
           
        /// <summary>
        /// Returns null both when no owner type has this ID and when loading or the lookup throws.
        /// </summary>
        public static OwnerType FindByID(decimal ID)
        {
            try
            {
                OwnerTypes OT = GetOwnerTypes();
                return OT.First(x => x.ID == ID);
            }
            catch { return null; }
        }
    }
}
