/*
 * Read-only view of a typical legal payment template: its owner, optional TemplateID, validation,
 * rule and barcode-preprocessing texts, two optional dates, and the AllTemplates collection.
 */
using System;
using QUARATOR.Business.Core;
using QUARATOR.Business.ProviderServices;

namespace QUARATOR.Business.PaymentTemplate
{
    public interface ITypicalLegalPaymentTemplate: QUARATOR.Business.Core.IObject
    {
        string ValidateProcedure { get; }

        string Rule { get; }

        string PreprocessBarCodeProcedure { get; }

        DateTime? ActualDate { get; }

        DateTime? EndDate { get; }

        IObject Owner { get; }


        decimal? TemplateID { get; }

        ITypicalLegalPaymentTemplateCollection AllTemplates { get; }

    }
}
