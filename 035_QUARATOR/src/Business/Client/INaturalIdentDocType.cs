/*
 * Identity-document type contract that describes how series and number are entered and checked,
 * and where the type is used.
 */
using QUARATOR.Business.Core;

namespace QUARATOR.Business.Client
{
    /// <summary>
    /// Тип документа, удостоверяющего личность
    /// </summary>
    public interface INaturalIdentDocType : IObject
    {
        string ShortName { get; }

        string Code { get; }

        /// <summary>
        /// Masks and validation patterns come in pairs, one for the series and one for the number,
        /// matching the two not-used flags.
        /// </summary>
        string SerialInputMask { get; }

        string NumberInputMask { get; }

        bool IsInternalServiceDocument { get; }

        bool IsEditable { get; }

        bool IsSerialNotUsed { get; }

        bool IsNumberNotUsed { get; }

        string SerialValidationRegex { get; }

        string NumberValidationRegex { get; }

        bool ForClientIdent { get; }

        bool AllowNonUnique { get; }

        bool ForMakeAgree { get; }
    }
}
