/*
 * Describes the call to the LEGAL.Legal_DeleteAsDepartment service for one legal entity. The
 * constructor stores the entity ID in Jpid, which the attribute binds to p_nJPID. RLegal.VirtSave
 * runs it for existing entities that are not calculation agents.
 */
#region Using directives

using QUARATOR.Common;
using QUARATOR.Data;
using QUARATOR.Data.Xml;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Common.Attributes;

#endregion
namespace QUARATOR.Business.Legal
{
    [RServiceName("LEGAL.Legal_DeleteAsDepartment", AutoAddErrorParam=true)]
    class DeleteLegalAsDepartment : RExecServiceAdapter
    {
        public DeleteLegalAsDepartment(decimal id)
        {
            Jpid = id;
        }
        [RServiceProperty("p_nJPID")]
        public decimal Jpid
        {
            get;
            set;
        }


    }
}
