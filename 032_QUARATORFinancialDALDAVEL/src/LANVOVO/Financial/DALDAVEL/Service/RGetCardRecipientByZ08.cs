/*
 * Reads RCardRecipient rows for one tree ID through the named read procedure, with OBID as the
 * collection ID.
 */
using QUARATOR.Common;
using QUARATOR.Financial.DALDAVEL.Applications.ViewModels;

namespace LANVOVO.Financial.DALDAVEL.Service
{
    [RReadCollection("TREASUREREG.CardRecipientByZ08_GetCRS", ColID = "OBID")]
    public class RGetCardRecipientByZ08 : RObjectCollection<RCardRecipient>
    {

        public RGetCardRecipientByZ08(decimal treeID)
        {
            TreeID = treeID;
        }

        /// <summary>
        /// Private, so only the constructor sets it; it is passed as p_nTreeID.
        /// </summary>
        [RServiceProperty("p_nTreeID")]
        decimal TreeID { get; set; }

    }
}
