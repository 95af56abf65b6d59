/*
 * Lists request scopes, each value carrying the text a UI displays for it; None displays a single
 * space.
 */
using QUARATOR.ViewModel.Core;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    public enum RDictionRequests
    {
        [DisplayStringAttribute(" ")]
        None,
        [DisplayStringAttribute("Полный(со счетами)")]
        Whole,
        [DisplayString("Сокращенный(без счетов)")]
        Partial,
        [DisplayString("Только своя информация")]
        Owner
    }

}
