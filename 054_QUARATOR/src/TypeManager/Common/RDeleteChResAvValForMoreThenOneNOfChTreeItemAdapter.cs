/*
 * Wraps TREE.DeleteMultipleBranchResults with a single input, p_GroupId, taken from the
 * constructor. The id is a nullable decimal, so a null group id is accepted and stored as it is,
 * and the service attribute sets AutoAddErrorParam.
 */
using System;
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.TypeManager.Common
{
    [RServiceName("TREE.DeleteMultipleBranchResults", AutoAddErrorParam = true)]
    public class RDeleteChResAvValForMoreThenOneNOfChTreeItemAdapter : RExecServiceAdapter
    {
        private decimal? m_GroupId;

        public RDeleteChResAvValForMoreThenOneNOfChTreeItemAdapter(decimal? IdGroup)
            : base()
        {
            this.m_GroupId = IdGroup;
        }

        [RServiceProperty("p_GroupId", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal? GroupId
        {
            get { return m_GroupId; }
            set { m_GroupId = value; }
        }
    }
}
