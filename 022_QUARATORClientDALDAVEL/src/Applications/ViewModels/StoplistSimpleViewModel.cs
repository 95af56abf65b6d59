using System;

namespace QUARATOR.Client.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// A row of the list of stop lists the client is in.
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
