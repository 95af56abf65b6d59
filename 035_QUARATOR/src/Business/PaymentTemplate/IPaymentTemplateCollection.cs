/*
 * Mutable collection of retail payment templates tied to an owner object and filled by Load.
 */
using System.Collections.Generic;

namespace QUARATOR.Business.PaymentTemplate
{
    public interface IPaymentTemplateCollection : ICollection<IRetailPaymentTemplate>
    {
        QUARATOR.Business.Core.IObject Owner { get; set; }

        void Load();
    }
}
