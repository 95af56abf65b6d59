/*
 * Carries a group id and one numeric code to TREE.SaveMultipleBranchOneResult, both as decimal
 * inputs, with AutoAddErrorParam set.
 */
using System;
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.TypeManager.Common
{
    [RServiceName("TREE.SaveMultipleBranchOneResult", AutoAddErrorParam = true)]
    public class RSaveChResAvValForMoreThenOneNOfChTreeItemAdapter : RExecServiceAdapter
    {
        private decimal m_Code;
        private decimal? m_GroupId;

        public RSaveChResAvValForMoreThenOneNOfChTreeItemAdapter(decimal? IdGroup, RNamedListOfChoiceResultAvailableValue av)
            : base()
        {
            this.m_GroupId = IdGroup;
            // Reads av.Code once, through its getter, and parses it with decimal.Parse, so later
            // changes to av do not reach this adapter. The string "12" gives 12, a null code
            // throws ArgumentNullException, and a non-numeric one throws FormatException.
            this.m_Code = decimal.Parse(av.Code);
        }

        [RServiceProperty("p_Code", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal Code
        {
            get { return m_Code; }
            set { m_Code = value; }
        }

        [RServiceProperty("p_GroupId", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal? GroupId
        {
            get { return m_GroupId; }
            set { m_GroupId = value; }
        }
    }
}
