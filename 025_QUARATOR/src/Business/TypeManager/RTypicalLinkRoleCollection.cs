/*
 * Holds the roles of one typical link, loaded by a read procedure whose LTYP parameter is the
 * link's ID. Adding or replacing an item points it at the owning link.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.TInformation;


namespace QUARATOR.Business.TypeManager
{
    [RReadCollection("OBJECT_LINK.Get_TypicalLinkRoleCollection", Method = RReadMethod.Procedure, AutoAddErrorParam = false, ColID = "C07OBID")]
    public class RTypicalLinkRoleCollection : RObjectCollection<ITypicalLinkRole>, ITypicalLinkRoleCollection
    {
        /// <summary>
        /// Parameter for the read procedure. It is set once at construction, so it holds the link's
        /// ID as of that moment.
        /// </summary>
        [RServiceProperty("LTYP")]
        private decimal LTYP { get; set; }

      
        private RTypicalLink _typicalLink;

        public RTypicalLinkRoleCollection(RTypicalLink typicalLink)
        {
            this._typicalLink = typicalLink;
            LTYP = typicalLink.ID;
        }

        /// <summary>
        /// Joins the role names with semicolons and trims the edge semicolons, so roles A and B
        /// give "A;B" and an empty collection gives "".
        /// </summary>
        public override string ToString()
        {
            string retval = "";
            foreach (ITypicalLinkRole rkol in this)
            {
                retval += rkol.Name + ";";
            }
            retval = retval.Trim(';');
            return retval;
        }

        public ITypicalLinkRole FindLinkRole(decimal typicalLinkRoleID)
        {
            // Returns the first role with that ID, or null.
            return this.FirstOrDefault<ITypicalLinkRole>(p => p.ID == typicalLinkRoleID);
        }

        protected override void SetItem(int index, ITypicalLinkRole item)
        {
            // A role placed in the collection is pointed at the owning link, so its saved LinkType
            // follows that link.
            base.SetItem(index, item);

            RTypicalLinkRole lRole = item as RTypicalLinkRole;
            if (lRole != null)
            {
                (lRole).TypicalLink = this._typicalLink;
            }
        }

        protected override void InsertItem(int index, ITypicalLinkRole item)
        {
            base.InsertItem(index, item);

            RTypicalLinkRole lRole = item as RTypicalLinkRole;
            if (lRole != null)
            {
                (lRole).TypicalLink = this._typicalLink;
            }
        }
    }
}
