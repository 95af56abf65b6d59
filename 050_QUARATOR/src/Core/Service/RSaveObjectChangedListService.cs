/*
 * Copies six operation values from a script state into the inputs of
 * OBJECT_HISTORY.SaveObjectChangedList. They are read once, in the constructor, so later changes
 * to the state are not sent.
 */
using System;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.Core;
using QUARATOR.Common;

namespace QUARATOR.Core.Service
{
    [RServiceName("OBJECT_HISTORY.SaveObjectChangedList", AutoAddErrorParam = false)]
    internal class RSaveObjectChangedListService : RExecServiceAdapter
    {
        public RSaveObjectChangedListService(IScriptState scriptState)
        {
            // Checked first, because every following line reads from scriptState.
            if (scriptState == null) throw new System.ArgumentNullException("scriptState");

            OPID = scriptState.OPID;
            PHID = scriptState.PHID;
            EMID = scriptState.EMID;
            SEID = scriptState.SEID;
            ODDT = scriptState.ODDT;
            // OPTP is the only value cast explicitly. After the cast it always holds a number,
            // though its property is decimal?. EMID is the only non-nullable decimal input.
            OPTP = (decimal)scriptState.OPTP;
        }

        [RServiceProperty("p_nOPID")]
        private decimal? OPID { get; set; }

        [RServiceProperty("p_nPHID")]
        private int? PHID { get; set; }

        [RServiceProperty("p_nEMID")]
        private decimal EMID { get; set; }

        [RServiceProperty("p_nSEID")]
        private decimal? SEID { get; set; }

        [RServiceProperty("p_nOPTP")]
        private decimal? OPTP { get; set; }

        [RServiceProperty("p_dtODDT")]
        private DateTime? ODDT { get; set; }
    }
}
