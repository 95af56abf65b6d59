/*
 * Holds the inputs and outputs for TREE.GetListWithAddParameters. The constructor fills a list id,
 * an optional object id and an extra-parameters string, and two nullable decimals are tagged as
 * outputs. The class has no access modifier, so it is internal to its assembly, and its service
 * attribute sets AutoAddErrorParam to false.
 */
using System;
using QUARATOR.Common;

namespace QUARATOR.TypeManager.Common
{
    [RServiceName("TREE.GetListWithAddParameters", AutoAddErrorParam = false)]
    class RGetListOfChoiceTreeSearchResultAdapter : RExecServiceAdapter
    {
        string reportParameters;

        #region constructor 

        /// <summary>
        /// Assigns through the properties rather than the fields, so a null reportParameters is
        /// stored as null and becomes "" only when the getter is first read.
        /// </summary>
        public RGetListOfChoiceTreeSearchResultAdapter(decimal listOfChoiceID, decimal? objectID, string reportParameters) : base()
        {
            ListOfChoiceID = listOfChoiceID;
            ObjectID = objectID;
            ReportParameters = reportParameters;
        }

        #endregion constructor

        #region propertys

        [RServiceProperty("p_nCTID", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal ListOfChoiceID { get; set; }

        [RServiceProperty("p_nOBID", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal? ObjectID { get; set; }

        [RServiceProperty("p_sAdditionalParameters", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.Varchar2)]
        public string ReportParameters
        {
            get
            {
                if (string.IsNullOrEmpty(reportParameters))
                {
                    reportParameters = string.Empty;
                }
                return reportParameters;
            }
            set { reportParameters = value; }
        }

        /// <summary>
        /// Both outputs are nullable and stay null until written.
        /// </summary>
        [RServiceProperty("p_nLOLI", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Decimal)]
        public decimal? Result { get; set; }

        [RServiceProperty("p_nCNTR", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Decimal)]
        public decimal? ResultLeafID { get; set; }

        #endregion propertys

    }

}
