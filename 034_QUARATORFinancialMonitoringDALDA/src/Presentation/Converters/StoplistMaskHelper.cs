/*
 * Builds a short text summary of a stop-list search mask. The decimal bit mask is cast to the flag
 * enum for natural clients or for organizations, and one label is appended for each set flag, each
 * with a leading separator. The separator in front of the first label is cut off at the end.
 */
using QUARATOR.FinancialMonitoring;
using QUARATOR.Core;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Presentation.Converters
{
    class StoplistMaskHelper
    {
        public static string GetMaskTextRepresentation(RObjectStandardTypes maskForObjectType, decimal bitMask)
        {
            string maskStrRepresentation = string.Empty;
            // Masks that are zero or negative skip decoding and return the placeholder text.
            if (bitMask > 0)
            {   
                // если маска для физ.лиц
                if (maskForObjectType == RObjectStandardTypes.NaturalClient)
                {
                    // The decimal is cast to int before the enum cast, so only its integer part is
                    // kept. Labels are appended in the order of these checks, not in bit order.
                    StoplistSearchMaskForRegisteredCientFlags paramListMask = (StoplistSearchMaskForRegisteredCientFlags)(int)bitMask;
                    if ((paramListMask & StoplistSearchMaskForRegisteredCientFlags.Surname) != 0) maskStrRepresentation += "| Ф ";
                    if ((paramListMask & StoplistSearchMaskForRegisteredCientFlags.Name) != 0) maskStrRepresentation += "| И ";
                    if ((paramListMask & StoplistSearchMaskForRegisteredCientFlags.MiddleName) != 0) maskStrRepresentation += "| О ";
                    if ((paramListMask & StoplistSearchMaskForRegisteredCientFlags.DocumentSeries) != 0) maskStrRepresentation += "| СерДок ";
                    if ((paramListMask & StoplistSearchMaskForRegisteredCientFlags.DocumentNumber) != 0) maskStrRepresentation += "| НомДок ";
                    if ((paramListMask & StoplistSearchMaskForRegisteredCientFlags.BirthDate) != 0) maskStrRepresentation += "| Д/Р ";
                    if ((paramListMask & StoplistSearchMaskForRegisteredCientFlags.INN) != 0) maskStrRepresentation += "| ИНН ";
                    if ((paramListMask & StoplistSearchMaskForRegisteredCientFlags.DocumentType) != 0) maskStrRepresentation += "| ТипДок ";
                    if ((paramListMask & StoplistSearchMaskForRegisteredCientFlags.ActualDocument) != 0) maskStrRepresentation += "| ДействДок ";
                    if ((paramListMask & StoplistSearchMaskForRegisteredCientFlags.Transliteration) != 0) maskStrRepresentation += "| Тран ";
                    if ((paramListMask & StoplistSearchMaskForRegisteredCientFlags.FuzzyMatch) != 0) maskStrRepresentation += "| НечПоиск ";
                    if ((paramListMask & StoplistSearchMaskForRegisteredCientFlags.AutoActualization) != 0) maskStrRepresentation += "| АвтоАкт ";
                    if ((paramListMask & StoplistSearchMaskForRegisteredCientFlags.IncompleteAccordance) != 0) maskStrRepresentation += "| НС ";
                    if ((paramListMask & StoplistSearchMaskForRegisteredCientFlags.ConcatSeriesNumber) != 0) maskStrRepresentation += "| Конкат ";
                }
                // или если маска для юр. лиц
                else if (maskForObjectType == RObjectStandardTypes.Organization)
                {
                    // Organizations use a separate flag enum with four labels. Any other object
                    // type matches neither branch and leaves the string empty.
                    StoplistSearchMaskForLegalCientFlags paramListMask = (StoplistSearchMaskForLegalCientFlags)(int)bitMask;
                    if ((paramListMask & StoplistSearchMaskForLegalCientFlags.Name) != 0) maskStrRepresentation += "| Наим ";
                    if ((paramListMask & StoplistSearchMaskForLegalCientFlags.INN) != 0) maskStrRepresentation += "| ИНН ";
                    if ((paramListMask & StoplistSearchMaskForLegalCientFlags.Transliteration) != 0) maskStrRepresentation += "| Тран ";
                    if ((paramListMask & StoplistSearchMaskForLegalCientFlags.FuzzyMatch) != 0) maskStrRepresentation += "| НечПоиск ";
                }

                // удалить первые 2 символа, потому что они разделительные
                if (maskStrRepresentation.Length < 2)
                {
                    // Reached when no checked flag is set or the object type matched neither
                    // branch, so a positive mask can still return an empty string.
                    return maskStrRepresentation;
                }
                // Every label starts with a two-character separator, so dropping two characters
                // removes only the first separator. For example, a mask with Surname and INN set
                // builds two labels, and the result keeps the trailing space of the last label.
                return maskStrRepresentation.Substring(2);
            }
            else
            {
                // Placeholder text shown for a mask of zero or below.
                return "Нет данных";
            }
        }
    }
}
