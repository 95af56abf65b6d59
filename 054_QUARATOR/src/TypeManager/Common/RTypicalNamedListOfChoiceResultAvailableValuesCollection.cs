/*
 * Reads result available values for a typical named list through TREE.GetChTNLOCResultColumns,
 * with AutoAddErrorParam set. It holds the same element type as
 * RNamedListOfChoiceResultAvailableValuesCollection but does not derive from it. It takes its
 * single input, p_ID, from IdTypicalNamedListOfChoice.
 */
using System;
using QUARATOR.Common;
using System.Data;
using System.Xml.Serialization;

namespace QUARATOR.TypeManager.Common
{
    [RReadCollection("TREE.GetChTNLOCResultColumns", ThisOnly = true, AutoAddErrorParam = true)]
    public class RTypicalNamedListOfChoiceResultAvailableValuesCollection : RBaseObjectCollection<RNamedListOfChoiceResultAvailableValue>
    {
        #region Members
        protected decimal m_IdTypicalNamedListOfChoice;
        #endregion Members

        #region constructors
        public RTypicalNamedListOfChoiceResultAvailableValuesCollection()
            : base()
        {
            // Defaults the id to 0, so the p_ID input is a number even when it is never set.
            this.m_IdTypicalNamedListOfChoice = 0M;

        }

        #endregion constructors

        #region Passing Parameters

        [RServiceProperty("p_ID", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        [XmlIgnore]
        public virtual decimal IdTypicalNamedListOfChoice
        {
            get { return m_IdTypicalNamedListOfChoice; }
            set { m_IdTypicalNamedListOfChoice = value; }
        }

        #endregion Passing Parameters
    }
}
