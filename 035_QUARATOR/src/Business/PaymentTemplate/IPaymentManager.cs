/*
 * Contract for a payment-template service object: it lists typical payment kinds, finds the
 * typical legal templates usable for a given owner, and returns the template-viewing activity.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Collection;

namespace QUARATOR.Business.PaymentTemplate
{
    public interface IPaymentManager : IObject
    {
        IStandardCollection GetTypicalKindOfPaymentList();


        ITypicalLegalPaymentTemplateCollection GetAvailableTemplatesForOwner(IObject owner);

        /// <summary>
        /// Получить основное Активити для редактирования шаблона
        /// </summary>
        /// <returns></returns>
        IShowPaymentTemplateActivity GetShowPaymentTemplateActivity();

    }
}
