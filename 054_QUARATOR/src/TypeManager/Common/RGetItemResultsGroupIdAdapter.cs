/*
 * Describes the call to TREE.GetBranchResultsGroupId. The constructor stores three decimals that
 * the attributes tag as inputs, and GroupId is tagged as the only output, so it is the value to
 * read after the call. The service attribute sets AutoAddErrorParam.
 */
using System;
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.TypeManager.Common
{
    [RServiceName("TREE.GetBranchResultsGroupId", AutoAddErrorParam = true)]
    public class RGetItemResultsGroupIdAdapter : RExecServiceAdapter
    {
        private decimal m_IntIsTypeListOfChoiceChanged;
        private decimal m_GroupId;
        private decimal m_IdNamedListOfChoice;
        private decimal m_IdInNamedListOfChoice;

        /// <summary>
        /// Argument order is the named list id, then the id inside it, then the changed flag value.
        /// All three are plain decimals, so none of them can be null.
        /// </summary>
        public RGetItemResultsGroupIdAdapter(decimal IdNamedListOfChoice, decimal IdInNamedListOfChoice, decimal IntIsTypeListOfChoiceChanged)
            : base()
        {
            this.m_IdNamedListOfChoice = IdNamedListOfChoice;
            this.m_IdInNamedListOfChoice = IdInNamedListOfChoice;
            this.m_IntIsTypeListOfChoiceChanged = IntIsTypeListOfChoiceChanged;
        }

        [RServiceProperty("p_IdNamedListOfChoice", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public virtual decimal IdNamedListOfChoice
        {
            get { return m_IdNamedListOfChoice; }
            set { m_IdNamedListOfChoice = value; }
        }

        [RServiceProperty("p_IdInNamedListOfChoice", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public virtual decimal IdInNamedListOfChoice
        {
            get { return m_IdInNamedListOfChoice; }
            set { m_IdInNamedListOfChoice = value; }
        }
        
        [RServiceProperty("p_IntIsTypeListOfChoiceChanged", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal IntIsTypeListOfChoiceChanged
        {
            get { return m_IntIsTypeListOfChoiceChanged; }
            set { m_IntIsTypeListOfChoiceChanged = value; }
        }

        /// <summary>
        /// Not set by the constructor, so it reads 0 until something writes to it. Being tagged as
        /// the output, it is the result slot for the service.
        /// </summary>
        [RServiceProperty("p_GroupId", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Decimal)]
        public decimal GroupId
        {
            get { return m_GroupId; }
            set { m_GroupId = value; }
        }

            

      
    }
}
