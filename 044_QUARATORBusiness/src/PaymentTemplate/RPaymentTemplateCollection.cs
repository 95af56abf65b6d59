/*
 * Reads a list of payment templates, one per table row, from the template-by-object routine,
 * filtered by an owner object. The owner can be given as a type and id pair or as an object. Its
 * TypeID and ID are sent as the two routine parameters through the private properties below, so
 * Owner should be set before the read; otherwise a fresh default RObject supplies them.
 */
using QUARATOR.Business.Core;
using QUARATOR.Common;

namespace QUARATOR.Business.PaymentTemplate
{
    /// <summary>
    /// Объект-коллекция списков шаблонов платежей
    /// </summary>
    [RReadCollection("PAY_TEMPLATE.Template_GetByObject", AutoAddErrorParam = false, Method = RReadMethod.Table, ColID="N54HPID")]
    public class RPaymentTemplateCollection : RObjectCollection<IRetailPaymentTemplate>, IPaymentTemplateCollection
    {

        public RPaymentTemplateCollection()
            : base()
        {
        }

        public RPaymentTemplateCollection(long OwnerTypeId, decimal OwnerId)
            : this()
        {
            // Wraps the bare id and type in a plain RObject, which is enough to supply the two
            // parameters.
            Owner = new QUARATOR.Common.RObject(OwnerId, OwnerTypeId);
        }

        public RPaymentTemplateCollection(IObject p_objOwner)
        {
            Owner = p_objOwner;
        }

        private IObject objOwner;
        [RNonServiceProperty()]
        public IObject Owner
        {
            get
            {
                // Falls back to a new RObject so that the parameter getters never dereference
                // null.
                if (objOwner == null)
                    objOwner = new RObject();
                return objOwner;
            }
            set
            {
                objOwner = value;
            }
        }

        [RServiceProperty("p_n54cltp")]
        private decimal ObjectTypeID
        {
            get
            {
                return this.Owner.TypeID;
            }
        }

        [RServiceProperty("p_n54clid")]
        private decimal ObjectID
        {
            get
            {
                return this.Owner.ID;
            }
        }

    }
}
