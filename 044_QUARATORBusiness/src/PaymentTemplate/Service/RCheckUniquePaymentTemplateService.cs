using QUARATOR.Common;
using System.Data;

namespace QUARATOR.Business.PaymentTemplate.Service
{
    /// <summary>
    /// Сервисная обертка, определяющая представляет ли данный объект уникальный шаблон
    /// </summary>
    [RServiceName("PAY_TEMPLATE.Template_CheckUnique", AutoAddErrorParam = false)]
    class RCheckUniquePaymentTemplateService : Common.RExecServiceAdapter
    {
        /// <summary>
        /// Конструктор сервисной обертки
        /// </summary>
        /// <param name="template">Флаг уникальности шаблона</param>
        public RCheckUniquePaymentTemplateService(RRetailPaymentTemplate template)
        {
            // Template must be set before execution, since HPID reads Template.ID and a null
            // template throws.
            Template = template;
        }

        /// <summary>
        /// Объект шаблона
        /// </summary>
        [RNonServiceProperty]
        public RRetailPaymentTemplate Template { get; set; }

        /// <summary>
        /// Флаг уникальности шаблона
        /// </summary>
        [RServiceProperty("p_nHPID")]
        private decimal HPID
        {
            // Only the template ID goes to the check procedure; the other fields are not sent.
            get 
            { 
                return this.Template.ID; 
            }
        }

        /// <summary>
        /// Результат работы сервиса (0 - сервис вернул ошибку, 1 - сервис выполнился успешно)
        /// </summary>
        [RServiceProperty(Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Number)]
        private decimal? result { get; set; }

        /// <summary>
        /// Представляет объект шаблоном уникального шаблона
        /// </summary>
        [RNonServiceProperty]
        public bool Result
        {
            // Only a return value of exactly 1 counts as unique; 0, any other number, or null
            // gives false.
            get
            {
                return this.result == 1;
            }
        }
    }
}
