/*
 * Binds the Update service name to the full Insert parameter set, which it inherits unchanged; the
 * constructor only calls the base constructor.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.Financial.Internal.Service
{
    [RServiceName("FINANCIALSHEMA.CurrencyReestrTemplate_Update", AutoAddErrorParam = true)]
    internal class RCurrencyReestrTemplateUpdateService : RCurrencyReestrTemplateInsertService
    {
        public RCurrencyReestrTemplateUpdateService()
            : base()
        { 
        }
    }
}
