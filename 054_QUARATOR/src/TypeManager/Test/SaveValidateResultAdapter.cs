/*
 * Maps an RValidateResult onto the save service parameters, adding ResultXml and Flag to the
 * common fields.
 */
using QUARATOR.Common;

namespace QUARATOR.TypeManager.Test
{
    public class SaveValidateResultAdapter : SaveRTestResultAdapter
    {
        public SaveValidateResultAdapter(RValidateResult testResult)
        {
            SaveTestResult(testResult);
        }

        /// <summary>
        /// Repeats the base copying instead of calling the RBaseResult constructor, and stores Flag
        /// converted to int.
        /// </summary>
        private void SaveTestResult(RValidateResult testResult)
        {

            ThisID = testResult.ID;
            TestID = testResult.TestID;
            TestSessionID = testResult.TestSessionID;
            WorkID = testResult.WorkID;
            TestDate = testResult.TestDate;
            ResultXml = testResult.ResultXml;
            Flag = (int)testResult.Flag;
            ParentTestId = testResult.ParentTestID;
            New = testResult.New;
            Deleted = testResult.Deleted;

        }
    }
}
