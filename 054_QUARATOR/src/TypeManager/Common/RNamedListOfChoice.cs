using System;
using System.Data;
using System.Xml.Serialization;
using QUARATOR.Business.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.TypeManager.Common
{
    /// <summary>
    /// A named list of choice: a tree, built on a typical named list of choice, whose walk over an
    /// object gives one result (or, when the typical list allows it, several results per branch).
    /// The results offered are the list's checked results or the rows of a report.
    /// </summary>
    [
        RSavedClassProperty("p_namedListOfChoiceID", "p_nCTID", "ID",
                                                 LoadOraType = DbParameterType.QREF, LoadDirection = ParameterDirection.Input,
                                                 SavedOraType = DbParameterType.QREF, SavedDirection = ParameterDirection.InputOutput),
        RLoadProcedure("TREE.GetNamedListOfChoice", ThisOnly = true),
        RSavedProcedure("TREE.SaveNamedListOfChoice", ThisOnly = true),
        RDeleteProcedure("TREE.DeleteNamedListOfChoice", ThisOnly = true),
        RSavedClassProperty("T81CSTK", "p_nCSTK", "Name"),
        RHierarchicalItemProperties("Items", "ID", "")
    ]
    public class RNamedListOfChoice : RHierarchicalObject
    {
        private decimal m_IdTypicalNamedListOfChoice;
        private string m_ShortNameOfReportWithResultsSet;
        private string m_ShortNameOfReportWithAnaliticalSignsSet;
        private string m_SystemName;
        private RTypicalNamedListOfChoice m_TypicalNamedListOfChoice;
        private RNamedListOfChoiceCheckedResultAvailableValuesCollection m_SetOfCheckedResultsCollection;
        private RNamedListOfChoiceResultAvailableValuesCollection m_ReportWithResultsSetCollection;
        private RNamedListOfChoiceReportQueryColumnsCollection m_ReportWithAnaliticalSignsSetCollection;
        private RNamedListOfChoiceItemsStructure m_Items;

        public RNamedListOfChoice()
        {
            Initialize();
        }

        public RNamedListOfChoice(decimal id)
            : base(id)
        {
            Initialize();
        }

        private void Initialize()
        {
            m_ShortNameOfReportWithResultsSet = string.Empty;
            m_ShortNameOfReportWithAnaliticalSignsSet = string.Empty;
            SetTypeID(RObjectStandardTypes.NamedListOfChoice);
        }

        /// <summary>
        /// The typical named list of choice the tree is built on.
        /// </summary>
        [RSavedProperty("T81CNMK", "p_nCNMK")]
        public decimal IdTypicalNamedListOfChoice
        {
            get { CheckLoad(); return m_IdTypicalNamedListOfChoice; }
            set
            {
                if (m_IdTypicalNamedListOfChoice != value)
                    m_TypicalNamedListOfChoice = null;
                m_IdTypicalNamedListOfChoice = value;
            }
        }

        [XmlIgnore]
        public RTypicalNamedListOfChoice TypicalNamedListOfChoice
        {
            get
            {
                if (m_TypicalNamedListOfChoice == null && IdTypicalNamedListOfChoice != 0)
                    m_TypicalNamedListOfChoice = RBusinessObjectFactory.Current.GetObject<RTypicalNamedListOfChoice>(IdTypicalNamedListOfChoice);
                return m_TypicalNamedListOfChoice;
            }
            set
            {
                m_TypicalNamedListOfChoice = value;
                m_IdTypicalNamedListOfChoice = value == null ? 0 : value.ID;
            }
        }

        /// <summary>
        /// Short name of the report whose rows are the results offered; empty when the checked
        /// results of the list are offered.
        /// </summary>
        [RSavedProperty("T81REPR", "p_nREPR")]
        public string ShortNameOfReportWithResultsSet
        {
            get { CheckLoad(); return m_ShortNameOfReportWithResultsSet; }
            set { m_ShortNameOfReportWithResultsSet = value; }
        }

        /// <summary>
        /// Short name of the report whose columns are the analytical signs the tree branches on.
        /// </summary>
        [RSavedProperty("T81REPS", "p_nREPS")]
        public string ShortNameOfReportWithAnaliticalSignsSet
        {
            get { CheckLoad(); return m_ShortNameOfReportWithAnaliticalSignsSet; }
            set
            {
                if (m_ShortNameOfReportWithAnaliticalSignsSet != value)
                    m_ReportWithAnaliticalSignsSetCollection = null;
                m_ShortNameOfReportWithAnaliticalSignsSet = value;
            }
        }

        [RSavedProperty("T81SNAM", "p_nSNAM")]
        public string SystemName
        {
            get { CheckLoad(); return m_SystemName; }
            set { m_SystemName = value; }
        }

        /// <summary>
        /// The results checked for the list.
        /// </summary>
        [XmlIgnore]
        public RNamedListOfChoiceCheckedResultAvailableValuesCollection SetOfCheckedResultsCollection
        {
            get
            {
                if (m_SetOfCheckedResultsCollection == null)
                {
                    RNamedListOfChoiceCheckedResultAvailableValuesCollection result = new RNamedListOfChoiceCheckedResultAvailableValuesCollection();
                    result.IdNamedListOfChoice = ID;
                    if (!New)
                        result.Load();
                    m_SetOfCheckedResultsCollection = result;
                }
                return m_SetOfCheckedResultsCollection;
            }
            set { m_SetOfCheckedResultsCollection = value; }
        }

        /// <summary>
        /// The rows of the report named by ShortNameOfReportWithResultsSet; empty without a report.
        /// </summary>
        [XmlIgnore]
        public RNamedListOfChoiceResultAvailableValuesCollection ReportWithResultsSetCollection
        {
            get
            {
                if (m_ReportWithResultsSetCollection == null)
                {
                    RNamedListOfChoiceResultAvailableValuesCollection result = new RNamedListOfChoiceResultAvailableValuesCollection();
                    if (!string.IsNullOrEmpty(ShortNameOfReportWithResultsSet))
                    {
                        result.Adapter = new RResultsCollectionFromChangedResultsReport(ShortNameOfReportWithResultsSet);
                        result.Load();
                    }
                    m_ReportWithResultsSetCollection = result;
                }
                return m_ReportWithResultsSetCollection;
            }
            set { m_ReportWithResultsSetCollection = value; }
        }

        /// <summary>
        /// The columns of the report named by ShortNameOfReportWithAnaliticalSignsSet.
        /// </summary>
        [XmlIgnore]
        public RNamedListOfChoiceReportQueryColumnsCollection ReportWithAnaliticalSignsSetCollection
        {
            get
            {
                if (m_ReportWithAnaliticalSignsSetCollection == null)
                {
                    RNamedListOfChoiceReportQueryColumnsCollection result = new RNamedListOfChoiceReportQueryColumnsCollection();
                    if (!string.IsNullOrEmpty(ShortNameOfReportWithAnaliticalSignsSet))
                    {
                        result.ReportShortName = ShortNameOfReportWithAnaliticalSignsSet;
                        result.Load();
                    }
                    m_ReportWithAnaliticalSignsSetCollection = result;
                }
                return m_ReportWithAnaliticalSignsSetCollection;
            }
            set { m_ReportWithAnaliticalSignsSetCollection = value; }
        }

        /// <summary>
        /// The top branches of the tree; each holds its own children. A new list starts empty, a
        /// stored one reads its tree by its id.
        /// </summary>
        [XmlIgnore]
        [RLinkCollectionProperty("IdNamedListOfChoice", "ID")]
        public RNamedListOfChoiceItemsStructure Items
        {
            get
            {
                if (m_Items == null)
                {
                    if (New)
                        m_Items = new RNamedListOfChoiceItemsStructure(ID);
                    else
                        m_Items = (RNamedListOfChoiceItemsStructure)StdGet(m_Items, "Items");
                }
                return m_Items;
            }
            set { m_Items = value; }
        }

        /// <summary>
        /// Walks the tree for the object (and the additional report parameters) and returns the
        /// result it reaches, or null when the walk reaches none.
        /// </summary>
        public RNamedListOfChoiceResultAvailableValue GetResultByTree(decimal? objectID, string reportParameters)
        {
            RGetListOfChoiceTreeSearchResultAdapter adapter = Search(objectID, reportParameters);
            if (!adapter.Result.HasValue)
                return null;
            return new RNamedListOfChoiceResultAvailableValue(adapter.Result.Value.ToString(), ID);
        }

        /// <summary>
        /// Walks the tree for the object and returns the results of the branch it reaches; empty
        /// when the walk reaches no branch.
        /// </summary>
        public RNamedListOfChoiceResultAvailableValuesCollection GetResultsCollectionByTree(decimal? objectID, string reportParameters)
        {
            RGetListOfChoiceTreeSearchResultAdapter adapter = Search(objectID, reportParameters);
            if (!adapter.ResultLeafID.HasValue)
                return new RNamedListOfChoiceResultAvailableValuesCollection();
            RNamedListOfChoiceResultAvailableValuesForItemCollection result =
                new RNamedListOfChoiceResultAvailableValuesForItemCollection(adapter.ResultLeafID.Value, ID);
            result.Load();
            return result;
        }

        private RGetListOfChoiceTreeSearchResultAdapter Search(decimal? objectID, string reportParameters)
        {
            RGetListOfChoiceTreeSearchResultAdapter adapter = new RGetListOfChoiceTreeSearchResultAdapter(ID, objectID, reportParameters);
            adapter.Execute();
            return adapter;
        }
    }
}
