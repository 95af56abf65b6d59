/*
 * Base for EPD pockets that changes MessageType to "EPDPocket" and adds EPDs, the documents held
 * in the pocket. EPDs is read once on first use and then cached. It is read through StdGet, with
 * the link attribute pairing this object's ID with the collection's ID, only when the pocket has a
 * positive ID.
 */
using QUARATOR.Common;
using QUARATOR.Business.Core;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    [RLoadProcedure("EMPTY")]
    public abstract class RBasePocketEPD : RBasePocketED
    {
        #region CTORs
        public RBasePocketEPD() : base()
        {
        }
        public RBasePocketEPD(decimal id) : base(id)
        {
        }
        #endregion
        #region MESSAGE TYPE
        public override string MessageType
        {
            get {
                return "EPDPocket";
            }
        }
        #endregion

        #region EPDs

        /// <summary>
        /// null means not fetched yet; the getter fills it on first read.
        /// </summary>
        REPDsInPocketCollection m_EPDs = null;
        [RLinkCollectionProperty("ID", "ID")]
        public REPDsInPocketCollection EPDs
        {
            get
            {
                // Once non-null the cached collection is returned as is, so later changes in the
                // store are not seen unless the setter replaces it.
                if(m_EPDs == null)
                {
                    // Loads the pocket first so ID holds its stored value before it is tested.
                    CheckLoad();
                    // A pocket with ID 0 or less has nothing to read, so it gets a new empty
                    // collection; for example, ID 15 goes through StdGet and ID 0 does not.
                    m_EPDs = ID > 0 ? (REPDsInPocketCollection)StdGet(m_EPDs, nameof(EPDs)) : new REPDsInPocketCollection();
                }
                return m_EPDs;
            }
            set
            {
                m_EPDs = value;
            }
        }
        #endregion

        EPDPocketESIDCollection m_EPDESIDPockets = null;
    }
}
