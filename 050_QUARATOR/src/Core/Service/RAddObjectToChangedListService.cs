/*
 * Binds an object's ID, its type ID converted to decimal, and the script state's SEID as inputs to
 * OBJECT_HISTORY.AddObjectToChangedList.
 */
using System;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.Core;
using QUARATOR.Common;

namespace QUARATOR.Core.Service
{
    [RServiceName("OBJECT_HISTORY.AddObjectToChangedList", AutoAddErrorParam = false)]
    internal class RAddObjectToChangedListService : RExecServiceAdapter
    {
        public RAddObjectToChangedListService(IObject obj, IScriptState scriptState)
        {
            // Both arguments are checked before any property is read. A null then fails as
            // ArgumentNullException naming the argument, not as a NullReferenceException.
            if (obj == null) throw new System.ArgumentNullException("obj");
            if (scriptState == null) throw new System.ArgumentNullException("scriptState");

            ObjectID = obj.ID;
            ObjectType = (decimal)obj.TypeID;
            SEID = scriptState.SEID;
        }

        [RServiceProperty("p_nObjectID")]
        private decimal ObjectID { get; set; }

        [RServiceProperty("p_nObjectTypeID")]
        private decimal ObjectType { get; set; }

        /// <summary>
        /// SEID is nullable, so a script state without a value passes null.
        /// </summary>
        [RServiceProperty("p_nSEID")]
        private decimal? SEID { get; set; }
    }
}
