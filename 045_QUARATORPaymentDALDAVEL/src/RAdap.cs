using QUARATOR.Common;

namespace QUARATOR.Payment.DALDAVEL
{
    /// <summary>
    /// Дополнительный аналитический признак операции; its ID is what the source document keeps in
    /// ADAP.
    /// </summary>
    public class RAdap : RObject
    {
        public RAdap() : base(false)
        {
        }

        public RAdap(decimal id) : base(id)
        {
        }

        public RAdap(decimal id, string name) : base(id, name)
        {
        }
    }
}
