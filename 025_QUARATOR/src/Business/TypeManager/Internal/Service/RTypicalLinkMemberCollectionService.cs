/*
 * Adapters bind typical links to database procedures: one reads the whole typical link collection,
 * the other copies an RTypicalLink's fields into parameters for the save procedure.
 */
using System;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager.Internal.Service {
    [RReadCollection("OBJECT_LINK.GetTypicalLinkCollectionCRS", Method = RReadMethod.Procedure)]
    class RGetTypicalLinkCollectionService : RCollectionServiceAdapter {
    }

    [RServiceName("OBJECT_LINK.Save_TypicalLink", AutoAddErrorParam = true)]
    class SaveRTypicalLinkAdapter : RExecServiceAdapter
    {
        /// <summary>
        /// ID is sent and read back, so a value returned by the save procedure, such as an ID given
        /// to a new link, is available after the call.
        /// </summary>
        [RServiceProperty("ID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Decimal)]
        public decimal ID { get; private set; }

        [RServiceProperty("Name")]
        public string Name { get; private set; }

        [RServiceProperty("Tag")]
        public int? Tag { get; private set; }

        [RServiceProperty("StructID")]
        public decimal StructID { get; private set; }

        [RServiceProperty("EditTag")]
        public int? EditTag { get; private set; }

        [RServiceProperty("Flags")]
        public int? Flags { get; private set; }

        [RServiceProperty("Standart")]
        public bool Standart { get; private set; }

        /// <summary>
        /// New and Deleted carry the link's state to the same save procedure instead of separate
        /// insert or delete calls.
        /// </summary>
        [RServiceProperty("New")]
        public bool New { get; private set; }

        [RServiceProperty("Deleted")]
        public bool Deleted { get; private set; }

        /// <summary>
        /// Values are copied once here; later changes to the link are not seen unless a new adapter
        /// is built.
        /// </summary>
        public SaveRTypicalLinkAdapter(RTypicalLink typicalLink)
        {
            ID = typicalLink.ID;
            Name = typicalLink.Name;
            Tag = typicalLink.AccessTagID;
            StructID = (decimal)typicalLink.StructID;
            EditTag = typicalLink.EditTagID;
            Flags = typicalLink.Flags;
            Standart = typicalLink.IsStandart;
            New = typicalLink.New;
            Deleted = typicalLink.Deleted;
        }
    }
}
