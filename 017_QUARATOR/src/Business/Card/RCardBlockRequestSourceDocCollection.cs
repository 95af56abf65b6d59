/*
 * Loads the list of block request documents and then pairs each one with its block extension. The
 * script state supplies the OPID and PHID values sent to the read procedure. An optional list of
 * block types is also sent, as a comma-separated string of IDs. Load reads the documents, loads an
 * extension collection with the same script state and block types, and attaches to each document
 * the extension whose ID equals its OperationDocumentID.
 */
using System;


using QUARATOR.Core.OperationEngine;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QUARATOR.Card;
using QUARATOR.Common;

namespace QUARATOR.Business.Card
{
    [RReadCollection("RCARD_NET.BlockReq_GetSourceDocList"
    , Method = RReadMethod.SelectList
    , AutoAddErrorParam = false
    , ColID = "N22OBID")]
    public class RCardBlockRequestSourceDocCollection : RObjectCollection<RCardBlockRequestSourceDoc>
    {
        #region Строители

        public RCardBlockRequestSourceDocCollection() : base() { }
        public RCardBlockRequestSourceDocCollection(IEnumerable<RCardBlockRequestSourceDoc> cols) : base(cols) { }

        #endregion

        /// <summary>
        /// Without a block type list, the procedure receives an empty string for p_sBlockTypeList.
        /// </summary>
        public RCardBlockRequestSourceDocCollection(IScriptState scriptState)
            : this(scriptState, null)
        { }

        public RCardBlockRequestSourceDocCollection(IScriptState scriptState
                                                   , List<RCardBlockType> availableBlockTypes)
        {
            ScriptState = scriptState;
            AvailableBlockTypes = availableBlockTypes;
        }

        [RNonServiceProperty]
        public IScriptState ScriptState { get; set; }
        [RServiceProperty("p_nOPID")]
        private decimal OPID { get { return ScriptState.OPID; } }
        [RServiceProperty("p_nPHID")]
        private decimal PHID { get { return ScriptState.PHID; } }

        [RNonServiceProperty]
        private List<RCardBlockType> AvailableBlockTypes { get; set; }
        [RServiceProperty("p_sBlockTypeList")]
        private string AvailableBlockTypesList
        {
            get
            {
                string str = String.Empty;
                // Example: types with IDs 3 and 7 give "3,7"; a null or empty list gives an empty
                // string.
                if ((AvailableBlockTypes != null) && (AvailableBlockTypes.Count > 0))
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (var blockType in AvailableBlockTypes)
                    {
                        if (sb.Length > 0)
                            sb.Append(",");
                        sb.Append(blockType.ID.ToString());
                    }
                    str = sb.ToString();
                }
                return str;
            }
        }

        public override void Load(QUARATOR.Common.IRSaveProvider provider)
        {
            base.Load(provider);
            // The extensions are loaded with the same script state and block types as this
            // collection.
            RCardBlockRequestSourceDocExtensionCollection extensionCol
                    = new RCardBlockRequestSourceDocExtensionCollection(ScriptState, AvailableBlockTypes);
            extensionCol.Load();
            foreach (RCardBlockRequestSourceDoc sd in this)
            {
                // Each document gets the first extension whose ID equals its OperationDocumentID,
                // found by scanning the whole extension list, or null when none matches.
                sd.External_SetStatusCardSourceDoc((from i in extensionCol
                                                    where i.ID == sd.OperationDocumentID
                                                    select i).FirstOrDefault());
            }
        }
    }
}
