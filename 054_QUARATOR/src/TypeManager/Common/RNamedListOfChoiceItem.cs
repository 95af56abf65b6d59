using System;
using System.Data;
using System.Globalization;
using System.Xml.Serialization;
using QUARATOR.Common;

namespace QUARATOR.TypeManager.Common
{
    /// <summary>
    /// A branch of a named list of choice: the condition on an analytical sign that leads into it,
    /// the result it gives (or, for a typical list with several results per branch, its results)
    /// and its child branches.
    /// </summary>
    [
        RSavedClassProperty("p_itemID", "p_nITID", "ID",
                                                 LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.Input,
                                                 SavedOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.InputOutput),
        RLoadProcedure("TREE.GetNamedListOfChoiceItem", ThisOnly = true),
        RSavedProcedure("TREE.SaveNamedListOfChoiceItem", ThisOnly = true),
        RDeleteProcedure("TREE.DeleteNamedListOfChoiceItem", ThisOnly = true),
        RSavedClassProperty("NAME", "p_nNAME", "Name"),
        RHierarchicalItemProperties("Items", "OrdinalNumber", "IdParentNamedListOfChoiceItemPlusOne", "IdNamedListOfChoice")
    ]
    public class RNamedListOfChoiceItem : RHierarchicalObject
    {
        private decimal m_IdNamedListOfChoice;
        private decimal m_IdParentNamedListOfChoiceItemPlusOne;
        private decimal m_OrdinalNumber;
        private string m_BranchEnterCondition;
        private RTypesBranchEnterCondition m_TypeOfBranchEnterCondition;
        private string m_ShortNameOfAnaliticalSign;
        private decimal m_EnabledResultNumber = -1;
        private RNamedListOfChoiceItemsStructure m_Items;
        private RNamedListOfChoiceResultAvailableValuesCollection m_ResultsCollection;
        private RNamedListOfChoice m_NamedListOfChoice;

        public RNamedListOfChoiceItem()
        {
        }

        public RNamedListOfChoiceItem(decimal id, decimal idNamedListOfChoice)
            : base(id)
        {
            m_IdNamedListOfChoice = idNamedListOfChoice;
        }

        [RSavedProperty("IDNL", "p_IdNamedListOfChoice", LoadDirection = ParameterDirection.InputOutput)]
        public decimal IdNamedListOfChoice
        {
            get { return m_IdNamedListOfChoice; }
            set { m_IdNamedListOfChoice = value; }
        }

        /// <summary>
        /// Reference to the parent branch; 0 for a top branch.
        /// </summary>
        [RSavedProperty("PRID", "p_nPRID")]
        public decimal IdParentNamedListOfChoiceItemPlusOne
        {
            get { CheckLoad(); return m_IdParentNamedListOfChoiceItemPlusOne; }
            set { m_IdParentNamedListOfChoiceItemPlusOne = value; }
        }

        [RSavedProperty("ORDN", "p_nORDN")]
        public decimal OrdinalNumber
        {
            get { CheckLoad(); return m_OrdinalNumber; }
            set { m_OrdinalNumber = value; }
        }

        /// <summary>
        /// The values of the analytical sign that lead into the branch, each followed by '^', or
        /// an expression.
        /// </summary>
        [RSavedProperty("COND", "p_nCOND")]
        public string BranchEnterCondition
        {
            get { CheckLoad(); return m_BranchEnterCondition; }
            set { m_BranchEnterCondition = value; }
        }

        [RSavedProperty("CNTP", "p_nCNTP")]
        public RTypesBranchEnterCondition TypeOfBranchEnterCondition
        {
            get { CheckLoad(); return m_TypeOfBranchEnterCondition; }
            set { m_TypeOfBranchEnterCondition = value; }
        }

        /// <summary>
        /// Short name of the report column the branch's condition is checked on.
        /// </summary>
        [RSavedProperty("SIGN", "p_nSIGN")]
        public string ShortNameOfAnaliticalSign
        {
            get { CheckLoad(); return m_ShortNameOfAnaliticalSign; }
            set { m_ShortNameOfAnaliticalSign = value; }
        }

        /// <summary>
        /// Code of the result the branch gives; -1 when it gives none.
        /// </summary>
        [RSavedProperty("RSLT", "p_nRSLT")]
        public decimal EnabledResultNumber
        {
            get { CheckLoad(); return m_EnabledResultNumber; }
            set { m_EnabledResultNumber = value; }
        }

        /// <summary>
        /// The result the branch gives, or null when it gives none.
        /// </summary>
        [XmlIgnore]
        public RNamedListOfChoiceResultAvailableValue CurrentResultColumn
        {
            get
            {
                if (EnabledResultNumber == -1)
                    return null;
                return new RNamedListOfChoiceResultAvailableValue(EnabledResultNumber.ToString(CultureInfo.InvariantCulture), IdNamedListOfChoice);
            }
            set
            {
                decimal code;
                EnabledResultNumber = value != null && decimal.TryParse(value.Code, NumberStyles.Number, CultureInfo.InvariantCulture, out code) ? code : -1;
            }
        }

        /// <summary>
        /// The child branches.
        /// </summary>
        [XmlIgnore]
        public RNamedListOfChoiceItemsStructure Items
        {
            get
            {
                if (m_Items == null)
                    m_Items = new RNamedListOfChoiceItemsStructure(IdNamedListOfChoice);
                return m_Items;
            }
            set { m_Items = value; }
        }

        /// <summary>
        /// The results of the branch; a stored branch reads them by its id and its list's id.
        /// </summary>
        [XmlIgnore]
        public RNamedListOfChoiceResultAvailableValuesCollection ResultsCollection
        {
            get
            {
                if (m_ResultsCollection == null)
                {
                    if (New)
                    {
                        m_ResultsCollection = new RNamedListOfChoiceResultAvailableValuesCollection();
                    }
                    else
                    {
                        m_ResultsCollection = new RNamedListOfChoiceResultAvailableValuesForItemCollection(ID, IdNamedListOfChoice);
                        m_ResultsCollection.Load();
                    }
                }
                return m_ResultsCollection;
            }
            set { m_ResultsCollection = value; }
        }

        /// <summary>
        /// The list the branch belongs to.
        /// </summary>
        [XmlIgnore]
        public RNamedListOfChoice NamedListOfChoice
        {
            get
            {
                if (m_NamedListOfChoice == null)
                    m_NamedListOfChoice = new RNamedListOfChoice(IdNamedListOfChoice);
                return m_NamedListOfChoice;
            }
            set { m_NamedListOfChoice = value; }
        }
    }
}
