/*
 * Binds a typical legal payment parameter to a template, with per-template flags, ordering
 * numbers, barcode position, length and delimiter, a QR code name and a role.
 */
namespace QUARATOR.Business.PaymentTemplate
{
    public interface ITypicalLegalPaymentTemplateParameter: QUARATOR.Business.Core.IBaseObject
    {
        bool IsStatic { get; }

        bool IsUsingInConductRule { get; }

        bool IsNotRequired { get; }

        bool IsPrintOnCheck { get; }

        bool IsGrouping { get; }

        bool IsPossiblyCardNumber { get; }

        bool IsHidden { get; }

        bool IsReadOnly { get; }

        decimal? SortOrder { get; }
        
        ITypicalLegalPaymentTemplate TypicalLegalPaymentTemplate { get; }

        string CODE { get; }

        ITypicalLegalPaymentParameter TypicalLegalPaymentParameter { get; }

        bool IsDependOnOwner { get; }

        bool IsIntermediateTotal { get;  }

        /// <summary>
        /// This is the only settable member of the interface, and like SortOrder it is nullable, so
        /// code that orders parameters must handle a missing value.
        /// </summary>
        decimal? SequenceNumber { get; set; }

        decimal? BarCodePosition { get; }

        decimal? BarCodeLength { get; }

        string BarCodeDelimeter{ get; }

        string QRCodeName { get; }

        RLegalPaymentTemplateParameterRoles Role { get; }
    }
}
