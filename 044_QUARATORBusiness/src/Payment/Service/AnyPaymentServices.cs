/*
 * Builds a document number from the number template of a typical operation document. It fills the
 * template for the script state's ODDT and can add a currency tag. Every failure leaves as an
 * RGeneralException: errors already of that type keep their error collection, and anything else
 * gets a fixed message.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Money;
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Unity.Core;

namespace QUARATOR.Business.Payment.Service
{
    /// <summary>
    /// Список сервисов любых платежей.
    /// </summary>
    public static class AnyPaymentServices
    {
        /// <summary>
        /// Формирует номер документа по шаблону.
        /// </summary>
        /// <param name="scriptState"> Состояние дня.</param>
        /// <param name="operationDocument">Типовой операционный документ.</param>
        /// <param name="agreeCurrency">Валюта счета.</param>
        /// <returns>Номер документа.</returns>
        [NotNull]
        public static string CreateDocumentNumber([NotNull] IScriptState scriptState, [CanBeNull] ITypicalOperationDocument operationDocument, [CanBeNull]ICurrency agreeCurrency)
        {
            // Stays empty when the template text is null or empty, so an unset template yields an
            // empty number rather than an error.
            string retStr = string.Empty;
            ITypicalOperationDocument typOperationDoc=null;
            try
            {
                //Если шаблон указан - вычисляем, если нет - пустую строку возвращаем
                ITemplate template = ServiceLocator.Instance.Resolve<ITemplate>();
                // An explicit operationDocument takes precedence over the one of the script
                // state's bank operation. A null BankOperation or TypicalOperation in that chain
                // ends in the generic message of the second catch.
                typOperationDoc = operationDocument ?? scriptState.BankOperation.TypicalOperation.TypicalOperationDocument;                   
                if (typOperationDoc != null)
                {
                    template = typOperationDoc.NumberTemplate;
                    if (!string.IsNullOrEmpty(template.Template))
                    {
                        Dictionary<string, string> valueTagReplacements = new Dictionary<string, string>();
                        // DCURC is supplied only when a currency is given; its value is the
                        // currency ID as text, for example an ID of 5 becomes "5".
                        if (agreeCurrency != null)
                            valueTagReplacements.Add("DCURC", agreeCurrency.ID.ToString());
                        // The template is interpreted for scriptState.ODDT with the tag
                        // replacements, and its Value is the number.
                        retStr = template.Interpret(scriptState.ODDT, valueTagReplacements).Value;
                    }
                }
                else
                    throw new RGeneralException("Для формирования номера документа по шаблону необходимо указать типовой операционный документ");

            }

            catch (RGeneralException ex)
            {
                //перебрасывает ошибки скрипта и ошибки вычисления шаблона
                throw new RGeneralException(ex.ErrorCollection);
            }
            catch (Exception)
            {
                // Any exception other than RGeneralException, including null references in the
                // lookup chain, loses its details and becomes this fixed message.
                throw new RGeneralException("Ошибка формирования номера документа по шаблону");
            }


            return retStr;
        }
    }
}
