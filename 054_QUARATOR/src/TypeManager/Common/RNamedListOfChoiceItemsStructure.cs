using System;
using System.Data;
using System.Xml.Serialization;
using QUARATOR.Common;

namespace QUARATOR.TypeManager.Common
{
    /// <summary>
    /// The items of a named list of choice: the top branches of its tree, each holding its own
    /// children. A stored list reads its whole tree by the list's id.
    /// </summary>
    [RReadCollection("TREE.GetNamedListOfChoiceItems", ThisOnly = true)]
    [XmlRoot(ElementName = "RNamedListOfChoiceItemsStructure")]
    [RHierarchicalCollectionProperties("Items", "OrdinalNumber", "IdParentNamedListOfChoiceItemPlusOne")]
    public class RNamedListOfChoiceItemsStructure : RHierarchicalObjectCollection<RNamedListOfChoiceItem>
    {
        private decimal m_IdNamedListOfChoice;

        public RNamedListOfChoiceItemsStructure()
        {
        }

        public RNamedListOfChoiceItemsStructure(decimal idNamedListOfChoice)
        {
            m_IdNamedListOfChoice = idNamedListOfChoice;
        }

        [XmlIgnore]
        [RServiceProperty("p_IdNamedListOfChoice", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal IdNamedListOfChoice
        {
            get { return m_IdNamedListOfChoice; }
            set { m_IdNamedListOfChoice = value; }
        }
    }
}
