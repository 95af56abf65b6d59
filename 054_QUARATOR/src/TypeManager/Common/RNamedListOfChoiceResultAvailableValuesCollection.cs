/*
 * Reads result available values for one named list through TREE.GetResultColumnsAVInfo, passing
 * IdNamedListOfChoice as the decimal input p_IdNamedListOfChoice. The id field is protected, so
 * subclasses set it in their constructors, and the property is excluded from XML.
 */
using System;
using QUARATOR.Common;
using System.Data;
using System.Xml.Serialization;

namespace QUARATOR.TypeManager.Common
{
    [RReadCollection("TREE.GetResultColumnsAVInfo", ThisOnly = true)]
    public class RNamedListOfChoiceResultAvailableValuesCollection : RBaseObjectCollection<RNamedListOfChoiceResultAvailableValue>
    {
        #region Members
        protected decimal m_IdNamedListOfChoice;
        #endregion Members

        #region constructors
        public RNamedListOfChoiceResultAvailableValuesCollection()
            : base()
        {
            // Defaults the list id to 0, so a collection built without an id still passes a
            // number.
            m_IdNamedListOfChoice = 0M;
        }

        #endregion constructors

        #region Passing Parameters

        [XmlIgnore]
        [RServiceProperty("p_IdNamedListOfChoice", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public virtual decimal IdNamedListOfChoice
        {
            get { return m_IdNamedListOfChoice; }
            set { m_IdNamedListOfChoice = value; }
        }

        #endregion Passing Parameters
    }
}
