/*
 * Describes the parameters of the RVALIDATE.Save_Test_Result service for a test result. Each
 * property is bound by RServicePropertyAttribute to a named parameter. The RBaseResult constructor
 * copies the common fields, while TypeID, TestedId, TestCaseResultUnicName, ResultXml and Flag
 * keep their defaults there. Subclasses can write those remaining fields through the protected
 * setters.
 */
using System;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.TypeManager.Test
{
    [RServiceName("RVALIDATE.Save_Test_Result", AutoAddErrorParam = true)]
    public class SaveRTestResultAdapter : RExecServiceAdapter
    {
        #region Свойства

        /// <summary>
        /// Because this parameter is InputOutput, ThisID is sent to the service and also read back
        /// as a decimal output.
        /// </summary>
        [RServicePropertyAttribute("ThisID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Decimal)]
        public decimal ThisID { get; protected set; }

        [RServicePropertyAttribute("TestID")]
        public decimal TestID { get; protected set; }

        [RServicePropertyAttribute("TestSessionID")]
        public long TestSessionID { get; protected set; }

        [RServicePropertyAttribute("TestCaseResultUnicName")]
        public string TestCaseResultUnicName { get; protected set; }

        [RServicePropertyAttribute("WorkID")]
        public decimal WorkID { get; protected set; }

        [RServicePropertyAttribute("TestDate")]
        public DateTime TestDate { get; protected set; }

        [RServicePropertyAttribute("TypeID")]
        public decimal? TypeID { get; protected set; }

        [RServicePropertyAttribute("TestedId")]
        public decimal? TestedId { get; protected set; }

        [RServicePropertyAttribute("ResultXml")]
        public string ResultXml { get; protected set; }

        [RServicePropertyAttribute("Flag")]
        public int Flag { get; protected set; }

        [RServicePropertyAttribute("ParentTestId")]
        public decimal? ParentTestId { get; protected set; }

        [RServicePropertyAttribute("New")]
        public bool New { get; protected set; }

        [RServicePropertyAttribute("Deleted")]
        public bool Deleted { get; protected set; }
        #endregion

        /// <summary>
        /// Leaves every parameter at its default, for subclasses that fill the properties
        /// themselves.
        /// </summary>
        public SaveRTestResultAdapter()
        {
        }

        /// <summary>
        /// Copies only the fields every RBaseResult has. New and Deleted are passed through
        /// unchanged.
        /// </summary>
        public SaveRTestResultAdapter(RBaseResult testResult)
        {
            ThisID = testResult.ID;
            TestID = testResult.TestID;
            TestSessionID = testResult.TestSessionID;
            WorkID = testResult.WorkID;
            TestDate = testResult.TestDate;
            ParentTestId = testResult.ParentTestID;
            New = testResult.New;
            Deleted = testResult.Deleted;
        }
    }
}
