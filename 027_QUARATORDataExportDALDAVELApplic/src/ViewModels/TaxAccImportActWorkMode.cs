/*
 * Preparation mode with or without conversion; PrepareWithConvertation is 0 and so the default.
 */
namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    public enum TaxAccImportActWorkMode
    {
        PrepareWithConvertation,

        PrepareWithoutConvertation
    }
}
