/*
 * Template kinds for a currency register, stored as negative codes, each with its display string.
 */
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Financial.TypicalOperationDocument.Centura2CSharp
{
    public enum RCurrencyReestrTemplateType
    {
        [DisplayString("Данные по операции")]
        CurrencyOperation = -1,

        [DisplayString("Данные по валютной мелочи")]
        CurrencyChange = -2
    }

}
