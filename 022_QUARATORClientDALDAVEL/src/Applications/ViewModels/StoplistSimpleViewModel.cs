using System;

namespace QUARATOR.Client.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Строка списка перечней, в которых значится клиент.
    /// </summary>
    public class StoplistSimpleViewModel
    {
        public StoplistSimpleViewModel(Decimal stoplistID, String stoplistName)
        {
            StoplistID = stoplistID;
            StoplistName = stoplistName;
        }

        public Decimal StoplistID { get; private set; }

        public String StoplistName { get; private set; }
    }
}
