/*
 * Liquidity-management order kinds with Russian captions, numbered explicitly 1, 2, 4 and 5 after
 * an implicit None at 0.
 */
namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    public enum RUFEBMLiquidityManageCodes
    {
        [ViewModel.Core.DisplayString(" ")]
        None,

        [ViewModel.Core.DisplayString("Распоряжение на увеличение суммы средств ПУР с указанием резервируемой суммы")]
        IncreaseSummForReserve = 1,

        [ViewModel.Core.DisplayString("Распоряжение на уменьшение суммы средств ПУР с указанием резервируемой суммы")]
        DecreaseSummForReserve = 2,

        /// <summary>
        /// The numbering skips 3, so casting the integer 3 gives a value with no name and no
        /// caption, and Enum.IsDefined returns false for it.
        /// </summary>
        [ViewModel.Core.DisplayString("Распоряжение на увеличение суммы средств ПУР с указанием суммы увеличения ликвидности")]
        IncreaseSummForIncreaseLiquidity = 4,

        [ViewModel.Core.DisplayString("Распоряжение на уменьшение суммы средств ПУР с указанием суммы уменьшения ликвидности")]
        DecreaseSummForDecreaseLiquidity = 5
        
    }
}
