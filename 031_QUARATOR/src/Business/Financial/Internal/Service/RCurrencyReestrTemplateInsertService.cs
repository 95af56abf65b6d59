using System;
using QUARATOR.Common;

namespace QUARATOR.Business.Financial.Internal.Service
{
    /// <summary>
    /// Inherits the two key parameters from the delete service, so every insert carries the same
    /// operation ID and template code as the matching delete.
    /// </summary>
    [RServiceName("FINANCIALSHEMA.CurrencyReestrTemplate_Insert", AutoAddErrorParam = true)]
    internal class RCurrencyReestrTemplateInsertService : RCurrencyReestrTemplateDeleteService
    {
        /// <summary>
        /// Название суммы дохода
        /// </summary>
        [RServiceProperty("p_sIncomeSummaName")]
        public string IncomeSummaName { get; set; }

        /// <summary>
        /// Название суммы расхода
        /// </summary>
        [RServiceProperty("p_sOutcomeSummaName")]
        public string OutcomeSummaName { get; set; }

        /// <summary>
        /// Название суммы налога на вознаграждение
        /// </summary>
        [RServiceProperty("p_sTransactionTaxSummaName")]
        public string TransactionTaxSummaName { get; set; }

        /// <summary>
        /// Название налоговой суммы
        /// </summary>
        [RServiceProperty("p_sConvertationTaxSummaName")]
        public string ConvertationTaxSummaName { get; set; }

        /// <summary>
        /// Название счета клиента
        /// </summary>
        [RServiceProperty("p_sClientAccountName")]
        public string ClientAccountName { get; set; }

        /// <summary>
        /// код формулы(виды операций)
        /// </summary>
        [RServiceProperty("p_sOperationCodeExpression")]
        public String OperationCodeEvaluationExpression { get; set; }
    }
}
