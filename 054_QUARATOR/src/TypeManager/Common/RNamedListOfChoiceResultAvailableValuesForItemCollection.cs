/*
 * Narrows the checked result collection to one item. It binds TREE.GetResultColumnsForItem and
 * adds p_IdInNamedListOfChoice beside the inherited p_IdNamedListOfChoice. The default constructor
 * zeroes both ids, and the two-argument constructor chains to it before overwriting them.
 */
using System;
using QUARATOR.Common;
using System.Data;
using System.Xml.Serialization;

namespace QUARATOR.TypeManager.Common
{
    [XmlRoot(ElementName = "RNamedListOfChoiceResultAvailableValuesForItemCollection")]
    [RReadCollection("TREE.GetResultColumnsForItem", ThisOnly = true)]
    public class RNamedListOfChoiceResultAvailableValuesForItemCollection : RNamedListOfChoiceCheckedResultAvailableValuesCollection
    {
        
        #region Members
        protected decimal m_IdInNamedListOfChoice;
        #endregion Members

        #region constructors
        public RNamedListOfChoiceResultAvailableValuesForItemCollection()
            : base()
        {
            this.m_IdNamedListOfChoice = 0M;
            this.m_IdInNamedListOfChoice = 0M;
        }

        /// <summary>
        /// Argument order is the id inside the list first, then the list id. Both are decimals, so
        /// swapping them still compiles without any error.
        /// </summary>
        public RNamedListOfChoiceResultAvailableValuesForItemCollection(decimal IdInNamedListOfChoice, decimal IdNamedListOfChoice)
            : this()
        {
            this.m_IdInNamedListOfChoice = IdInNamedListOfChoice;
            this.m_IdNamedListOfChoice = IdNamedListOfChoice;
        }

        #endregion constructors

        #region Passing Parameters

        /// <summary>
        /// Excluded from XML serialization, as the inherited list id is.
        /// </summary>
        [RServiceProperty("p_IdInNamedListOfChoice", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        [XmlIgnore]
        public virtual decimal IdInNamedListOfChoice
        {
            get { return m_IdInNamedListOfChoice; }
            set { m_IdInNamedListOfChoice = value; }
        }

        #endregion Passing Parameters





    }
}
