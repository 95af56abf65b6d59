/*
 * Template collection that can return one template for a given, possibly null, date.
 */
using System;
using QUARATOR.Business.Core;
using QUARATOR.Collection;

namespace QUARATOR.Business.PaymentTemplate
{
    public interface ITypicalLegalPaymentTemplateCollection:IObjectCollection<ITypicalLegalPaymentTemplate>
    {
        ITypicalLegalPaymentTemplate GetTemplateForDate(DateTime? p_date);
    }
}
