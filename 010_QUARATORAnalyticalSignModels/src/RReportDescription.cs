/*
 * Models a report form with a state, comment, structure string, owning group and a list of content
 * rows. Scalar fields are read through CheckLoad; the group is fetched through the business object
 * factory by GroupID, and the content list through StdGet using the link declared by
 * RLinkCollectionProperty. Saving writes the form first and then its content list, and the form
 * needs a save when either it or its content list has changed.
 */
namespace QUARATOR.AnalyticalSign.Models {
    using System.Data;
    using System.Xml.Serialization;
    using QUARATOR.BusinessFactory;
    using QUARATOR.Core;
    using QUARATOR.Common;

    [RSavedClassProperty("p_nRFID", "p_nRFID", "ID", LoadOraType = DbParameterType.OracleNumber, LoadDirection = ParameterDirection.Input, SavedOraType = DbParameterType.OracleNumber, SavedDirection = ParameterDirection.InputOutput)]
    [RSavedClassProperty("F03RFNM", "p_sRFNM", "Name")]
    [RLoadProcedure("ANALYTICAL_SIGN.GetReportForm")]
    [RSavedProcedure("ANALYTICAL_SIGN.SaveReportForm")]
    [RSavedClassProperty("", "p_New", "New", SavedOraType = DbParameterType.OracleNumber, SavedDirection = ParameterDirection.Input)]
    [RDeleteProcedure("ANALYTICAL_SIGN.DeleteReportForm")]
    public class RReportDescription : RObject {
        #region Private Members

        private int m_nState;
        private string m_sComment;
        private decimal m_nGroupID;
        private RReportDescriptionGroup objGroup;
        private RReportDescriptionContentCollection colContent;
        private string m_sStructure;

        #endregion Private Members

        #region Constructors

        /// <summary>
        /// Starts from Initialize and stamps the fixed type id for report descriptions.
        /// </summary>
        public RReportDescription() {
            Initialize();
            TypeID = (long)ABSDataTypes.m_ReportDescriptionTypeId;
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Raw stored state; State casts it to and from RReportDescriptionStatus.
        /// </summary>
        [RSavedProperty("F03STAT", "p_nSTAT")]
        protected int IntState {
            get {
                CheckLoad();
                return m_nState;
            }
            set {
                m_nState = value;
                NotifyPropertyChanged("IntState");
            }
        }

        /// <summary>
        /// Setting State raises change events for IntState and then State.
        /// </summary>
        public RReportDescriptionStatus State {
            get {
                return (RReportDescriptionStatus)IntState;
            }
            set {
                IntState = (int)value;
                NotifyPropertyChanged("State");
            }
        }

        /// <summary>
        /// A null comment is replaced by an empty string on read and kept that way in the field.
        /// </summary>
        [RSavedProperty("F03COMM", "p_sCOMM")]
        public string Comment {
            get {
                CheckLoad();
                if (m_sComment == null)
                    m_sComment = string.Empty;
                return m_sComment;
            }
            set {
                m_sComment = value;
                NotifyPropertyChanged("Comment");
            }
        }

        [RSavedProperty("F03RGID", "p_nRGID")]
        protected decimal GroupID {
            get {
                CheckLoad();
                return m_nGroupID;
            }
            set {
                m_nGroupID = value;
                NotifyPropertyChanged("GroupID");
            }
        }

        /// <summary>
        /// Fetched on first read when GroupID is above zero and then cached; the setter keeps
        /// GroupID in step, using 0 for a null group.
        /// </summary>
        public RReportDescriptionGroup Group {
            get {
                CheckLoad();
                if (objGroup == null && GroupID > 0)
                    objGroup = RBusinessObjectFactory.Current.GetObject(GroupID, typeof (RReportDescriptionGroup)) as RReportDescriptionGroup;

                return objGroup;
            }
            set {
                objGroup = value;
                if (value != null) {
                    GroupID = value.ID;
                } else {
                    GroupID = 0;
                }
                NotifyPropertyChanged("Group");
            }
        }

        /// <summary>
        /// Loaded once through StdGet, which uses the ReportFormID-to-ID link named in the
        /// attribute; assigning a list replaces it without a change notification.
        /// </summary>
        [RLinkCollectionProperty("ReportFormID", "ID")]
        public RReportDescriptionContentCollection ContentList {
            get {

                CheckLoad();
                if (colContent == null) {
                    colContent = (RReportDescriptionContentCollection)StdGet(colContent, "ContentList");
                }
                return colContent;
            }
            set {
                colContent = value;
            }
        }

        /// <summary>
        /// Like the other fields this is read through CheckLoad and raises a change
        /// notification.
        /// </summary>
        [RSavedProperty("F03XCON", "p_sXCON")]
        public string Structure {
            get {
                CheckLoad();
                return m_sStructure;
            }
            set {
                m_sStructure = value;
                NotifyPropertyChanged("Structure");
            }
        }

        #endregion Public Properties

        #region Protected Methods

        /// <summary>
        /// The base save runs before the content list is saved; the ID parameter is declared
        /// InputOutput, so a new form's id can be set by then for its content rows.
        /// </summary>
        protected override void VirtSave(IRSaveProvider pConnection) {
            base.VirtSave(pConnection);

            if (ContentList != null) {
                ContentList.Save(pConnection);
            }
        }

        #endregion Protected Methods

        #region Interface Implementations
        /// <summary>
        /// Reading ContentList here loads the content list if it has not been loaded yet.
        /// </summary>
        public override bool NeedToSave {
            get {
                return base.NeedToSave || ContentList.Changed;
            }
        }

        #endregion Interface Implementations
    }
}
