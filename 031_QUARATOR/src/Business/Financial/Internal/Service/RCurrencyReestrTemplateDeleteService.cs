/*
 * Declares the parameters for the FINANCIALSHEMA.CurrencyReestrTemplate_Delete service: the
 * typical operation ID and the template number, each bound to a named parameter. The insert
 * service derives from this class, so its rows are identified the same way.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.Financial.Internal.Service
{
    [RServiceName("FINANCIALSHEMA.CurrencyReestrTemplate_Delete", AutoAddErrorParam = true)]
    internal class RCurrencyReestrTemplateDeleteService : RExecServiceAdapter
    {
        /// <summary>
        /// Идентификатор родительской типовой операции
        /// </summary>
        [RServiceProperty("p_nTypicalDocumentID")]
        public decimal TypicalDocumentID { get; set; }

        /// <summary>
        /// Код шаблона
        /// </summary>
        [RServiceProperty("p_nTemplateNumber")]
        public int TemplateNumber { get; set; }
    }
}
