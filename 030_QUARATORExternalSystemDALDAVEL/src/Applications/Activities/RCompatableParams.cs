/*
 * Holds one pairing of an operation parameter name with the report parameter name it is passed
 * under. RExternalSystemMessagesActivity keeps a list of these to build its report parameter
 * string.
 */
namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities
{
    #region Using Directives
    
    using System;
    

    #endregion

    /// <summary>
    /// Соответствие параметра операции параметру отчета
    /// </summary>
    public class RCompatableParams
    {
        #region Attributes

        private String sOperationParamName;
        private String sReportParamName;
        #endregion

        #region Constructors
        /// <summary>
        /// Leaves both names null until the properties are set.
        /// </summary>
        public RCompatableParams()
	    {

	    }
        /// <summary>
        /// Assigns through the properties, so the fields end up exactly as given, nulls included.
        /// </summary>
        public RCompatableParams(String p_sOperationParamName, String p_sReportParamName)
        {
            this.OperationParamName = p_sOperationParamName;
            this.ReportParamName = p_sReportParamName;
        }
        #endregion

        #region Activity parameters

        #endregion

        #region Protected internal methods

        #endregion

        #region Public methods

        #endregion

        #region Protected internal properties

        #endregion

        #region Public properties

        /// <summary>
        /// Looked up by name among the operation's parameters. RExternalSystemMessagesActivity
        /// skips a name that has no match.
        /// </summary>
        public String OperationParamName
        {
            
            get
            {
                return this.sOperationParamName;
            }
            set
            {
                this.sOperationParamName = value;
            }
        }

        public String ReportParamName
        {

            get
            {
                return this.sReportParamName;
            }
            set
            {
                this.sReportParamName = value;
            }
        }
        #endregion

        #region Private methods

        #endregion
    }
}
