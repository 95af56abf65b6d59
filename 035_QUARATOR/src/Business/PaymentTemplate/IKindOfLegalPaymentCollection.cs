/*
 * An object collection of payment kinds with a read-only owner and two factory methods, one for a
 * new collection and one for a new element.
 */
namespace QUARATOR.Business.PaymentTemplate
{
    using System.Collections.Generic;

	using QUARATOR.Core;
	using QUARATOR.Business.Core;
	using QUARATOR.Collection;



	public interface IKindOfLegalPaymentCollection : IObjectCollection<IKindOfLegalPayment>, IBaseObjectCollection<IKindOfLegalPayment>
	{
        QUARATOR.Business.Core.IObject Owner { get; }

        /// <summary>
        /// Takes any IEnumerable, so a query result can be passed straight in.
        /// </summary>
        IKindOfLegalPaymentCollection CreateNewCollection(IEnumerable<IKindOfLegalPayment> cols);

        IKindOfLegalPayment CreateNewElement();
    }
}
