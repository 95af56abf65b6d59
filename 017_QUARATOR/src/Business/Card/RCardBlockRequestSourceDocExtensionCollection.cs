/*
 * Reads the block extensions for block request documents in one call, keyed by the N25SEID column.
 * It sends the same OPID, PHID and block type list parameters as the document collection, taken
 * from the script state and the optional block type list. The document collection loads it so that
 * each extension can be attached to its document by ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QUARATOR.Card;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.Card
{
    [RReadCollection("RCARD_NET.BlockReq_GetExtSourceDocList"
    , Method = RReadMethod.SelectList
    , AutoAddErrorParam = false
    , ColID = "N25SEID")]
    public class RCardBlockRequestSourceDocExtensionCollection : RObjectCollection<RCardBlockRequestSourceDocExtension>
    {
        #region Строители

        /// <summary>
        /// Passing no block types sends an empty p_sBlockTypeList.
        /// </summary>
        public RCardBlockRequestSourceDocExtensionCollection(IScriptState scriptState)
            : this(scriptState, null)
        { }

        public RCardBlockRequestSourceDocExtensionCollection(IScriptState scriptState
                                                           , List<RCardBlockType> availableBlockTypes)
        {
            ScriptState = scriptState;
            AvailableBlockTypes = availableBlockTypes;
        }

        #endregion

        [RNonServiceProperty]
        public IScriptState ScriptState { get; set; }
        /// <summary>
        /// ScriptState must be set before Load, because these getters read it when the parameters
        /// are built.
        /// </summary>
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
                // Builds the same comma-separated ID string as the document collection, for
                // example "3,7" for two types. Null or empty lists give an empty string.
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
    }
}
