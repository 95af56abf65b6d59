/*
 * Wraps the LEGAL.GetLegalObjectID service. Its p_nT84JPID parameter is both sent and read back
 * through Ident, and RLegal.VirtSave runs it to get an ID for a legal entity that has none.
 */
#region Using directives

using QUARATOR.Common;
using System;
using System.Data;
using QUARATOR.Data;
using QUARATOR.Core;
using QUARATOR.Common.Attributes;

#endregion

namespace QUARATOR.Business.Legal
{
    [RServiceName("LEGAL.GetLegalObjectID", AutoAddErrorParam=false)]
    class GetLegalObjectIdAdapter : RExecServiceAdapter
    {

        public GetLegalObjectIdAdapter(decimal id)
        {
            Ident = id;
        }

        /// <summary>
        /// Starts Ident at RObject.EmptyID, which is the input value sent when a new ID is
        /// requested.
        /// </summary>
        public GetLegalObjectIdAdapter():this(RObject.EmptyID)
        {
        }

        [RServiceProperty("p_nT84JPID", OutDbType=DbParameterType.Decimal, Direction = ParameterDirection.InputOutput)]
        public decimal Ident
        {
            get;
            set;
        }
    }
}
