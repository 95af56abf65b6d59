using QUARATOR.Business.Money;
using QUARATOR.Common;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Rate object for the "no rate" entry; loading is skipped because only one such rate can
    /// exist.
    /// </summary>
    internal class RExchangeRateNull : RExchangeRate
    {
        protected override void VirtLoad(IRSaveProvider pConnection)
        {
            //Здесь загружать объект ничего не нужно, т.к такой курс может быть только один
        }
    }
}
