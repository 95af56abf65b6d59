/*
 * Read-only description of one payment parameter: its value type, input mask, regular expression,
 * optional maximum length, accepted values and their SQL text, and the template it belongs to.
 */
using QUARATOR.Collection;

namespace QUARATOR.Business.PaymentTemplate
{
    public interface ITypicalLegalPaymentParameter: QUARATOR.Business.Core.IObject
    {
        string InputMask { get; }

        string RegularExpression { get; }

        string Comment { get; }

        TypicalLegalPaymentTemplateParameterType ParameterType { get; }

        decimal? MaxLength { get; }

        string SqlForAcceptedValues { get; }

        string Code { get; }

        IStandardCollection AcceptedValues { get; }

        bool IsListParameter { get; }

        ITypicalLegalPaymentTemplate Template { get; }
    }
}
