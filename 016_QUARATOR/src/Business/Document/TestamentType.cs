/*
 * Lists the two kinds of testamentary order, each with a display string; BankTestament is 0,
 * NotarialTestament is 1.
 */
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Document
{
    public enum TestamentType
    {
        [DisplayString("Банковское завещательное распоряжение")]
        BankTestament,
        [DisplayString("Нотариально-заверенное завещательное распоряжение")]
        NotarialTestament
    }
}
