/*
 * A collection of external payment templates bound to a settable owner object and filled by a
 * parameterless Load.
 */
namespace QUARATOR.Business.PaymentTemplate
{
    using System.Collections.Generic;

    using QUARATOR.Business.PaymentTemplate;
    using QUARATOR.Business.BankTopology;
    using QUARATOR.Business.Client;

    /// <summary>
    /// Коллекция условий списания средств по БН
    /// </summary>
    public interface IExternalPaymentTemplateCollection : ICollection<IExternalPaymentTemplate>
    {
        QUARATOR.Business.Core.IObject Owner { get; set; }

        /// <summary>
        /// Takes no arguments; Owner is the only input this interface offers it.
        /// </summary>
        void Load();
    }
}
