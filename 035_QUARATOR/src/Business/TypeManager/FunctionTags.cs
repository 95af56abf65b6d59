namespace QUARATOR.Business.TypeManager
{
    using System;
    using QUARATOR.ViewModel.Core;

    /// <summary>
    /// Flags enum. Every member is a distinct power of two, so tags combine, e.g. Report | Metadata
    /// = 6. No member has the value 1 or 0, so a function with no tags has no named value.
    /// </summary>
    [Flags]
    public enum FunctionTags
    {
        [DisplayString("Используется в деревьях выбора форм отчетов")]
        Report = 2,
        [DisplayString("Используется при настройке метаданных")]
        Metadata = 4,
        [DisplayString("Используется для финансового этапа")]
        Financial = 8,
        [DisplayString("Используется для старого финансового этапа")]
        FinancialOld = 0x10,

        // Functions offered by the expression builder
        ExpressionBuilder = 0x20,

        // Comparison functions offered by condition trees; its database id is not given in the code
        Comparison = 0x40,
        // Logical functions offered by condition trees; its database id is not given in the code
        Logical = 0x80,
        // Functions of the filter condition trees
        Filter = 0x100,
    }
}
