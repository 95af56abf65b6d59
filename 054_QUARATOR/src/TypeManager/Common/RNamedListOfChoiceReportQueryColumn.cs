/*
 * Models one report query column that is loaded by TREE.GetReportQueryColumnInfo. ShortName and
 * ReportShortName carry InputOutput load parameters, so the two-argument constructor sets those
 * fields directly to identify the row, while each getter of a saved property calls CheckLoad
 * first. AvailableValues hangs a child collection off the column and reads it through StdGet on
 * first access. ShortNameAndName builds a display label from the loaded values.
 */
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.TypeManager.Common
{
    [RLoadProcedure("TREE.GetReportQueryColumnInfo", ThisOnly = true)]
    public class RNamedListOfChoiceReportQueryColumn : QUARATOR.Common.RBaseObject
    {

        #region contsructors
        public RNamedListOfChoiceReportQueryColumn()
            : base()
        {
        }
      
        /// <summary>
        /// Writes the fields directly rather than through the properties, so building the key does
        /// not call CheckLoad.
        /// </summary>
        public RNamedListOfChoiceReportQueryColumn(string shortName, string reportShortName)
            :this()
        {
            m_ReportShortName = reportShortName;
            m_ShortName = shortName;
        }

        #endregion constructors
        

        #region Saved Properties
        string m_Name;
        [RSavedProperty("Name")]
        public string Name
        {
            get
            {
                CheckLoad();
                return m_Name;
            }
            set
            {
                m_Name = value;
            }
        }

        string m_ShortName;
        [RSavedProperty("ShortName")]
        [RSavedProperty("p_ShortName", LoadDirection = ParameterDirection.InputOutput, LoadOraType = DbParameterType.Varchar2)]
        public string ShortName
        {
            get
            {
                CheckLoad();
                return m_ShortName; 
            }
            set
            {
                m_ShortName = value; 
            }
        }

        string m_ReportShortName;
        [RSavedProperty("ReportName")]
        [RSavedProperty("p_ReportName", LoadDirection = ParameterDirection.InputOutput, LoadOraType = DbParameterType.Varchar2)]
        public string ReportShortName
        {
            get
            {

                CheckLoad();
                return m_ReportShortName;
            }
            set
            {
                m_ReportShortName = value;
            }
        }

        #endregion Saved Properties

        #region LinkedCollections

        RNamedListOfChoiceReportQueryColumnAvailableValueCollection m_AvailableValues;

        /// <summary>
        /// The child collection is read for this column: the collection's ShortName and
        /// ReportShortName take the column's ShortName and ReportShortName.
        /// </summary>
        [RLinkCollectionProperty(nameof(ShortName), nameof(ShortName))]
        [RLinkCollectionProperty(nameof(ReportShortName), nameof(ReportShortName))]
        public RNamedListOfChoiceReportQueryColumnAvailableValueCollection AvailableValues
        {
            get
            {
                // Fetched only while the field is null and then cached, so later reads skip both
                // CheckLoad and StdGet. Assigning null through the setter makes the next read
                // fetch the collection again.
                if (m_AvailableValues == null)
                {
                    CheckLoad();
                    m_AvailableValues = (RNamedListOfChoiceReportQueryColumnAvailableValueCollection)StdGet(m_AvailableValues, "AvailableValues");
                }
                return m_AvailableValues;
            }
            set
            {
                m_AvailableValues = value;
            }
        }

        #endregion LinkedCollections


        public string ShortNameAndName 
        { 
            get 
            {
                // Both reads go through the getters and therefore through CheckLoad. The label is
                // formed when either part is not the empty string: ShortName "A" with Name ""
                // gives "A: ", and two empty strings give "". A null part also passes the check,
                // so two nulls give ": ".
                if (ShortName != string.Empty || Name != string.Empty)
                {
                    return ShortName + ": " + Name;   
                }
                else
                {
                    return string.Empty;
                }
            } 
        }
    }
}
