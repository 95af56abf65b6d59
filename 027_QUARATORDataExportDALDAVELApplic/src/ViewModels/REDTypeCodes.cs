/*
 * Lists the electronic document kinds a filter can pick, each with a Russian caption; the implicit
 * values run None 0, EPD 1, ESID 2, All 3.
 */
namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    public enum REDTypeCodes
    {
        [ViewModel.Core.DisplayString(" ")]
        None,

        [ViewModel.Core.DisplayString("ЭПД")]
        EPD,

        [ViewModel.Core.DisplayString("ЭСИД")]
        ESID,

        [ViewModel.Core.DisplayString("Все ЭД")]
        All
    }
}
