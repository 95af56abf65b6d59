using QUARATOR.Activity.Core;
using QUARATOR.Business.Core;
using QUARATOR.Business.PaymentTemplate;
using QUARATOR.Collection;
using QUARATOR.Common;

namespace QUARATOR.Business.Payment
{
    /// <summary>
    /// Предоставляет доступ к видам платежей и шаблонам юридических платежей
    /// </summary>
    public class RPaymentManager : RObject, IPaymentManager
    {
        public IStandardCollection GetTypicalKindOfPaymentList()
        {
            return RLegalPaymentCollectionPull.GetTypicalKindOfPaymentList();
        }

        public ITypicalLegalPaymentTemplateCollection GetAvailableTemplatesForOwner(IObject owner)
        {
            return RLegalPaymentCollectionPull.GetAvailableTemplatesForOwner(owner);
        }

        /// <summary>
        /// Активити просмотра шаблона, созданное фабрикой по разделяемому компоненту
        /// </summary>
        public IShowPaymentTemplateActivity GetShowPaymentTemplateActivity()
        {
            return RActivityFactory.Current.CreateActivity<IShowPaymentTemplateActivity>();
        }
    }
}
