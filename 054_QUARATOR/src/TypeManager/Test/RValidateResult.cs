/*
 * Builds the session header result for a validation run from the script state. The session ID is
 * OPID converted to long, the work ID is OFID, and the parent and test IDs are fixed.
 */
using System;
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine;
using QUARATOR.TestRunner;

namespace QUARATOR.TypeManager.Test
{
    public class RValidateResult : RBaseResult
    {
        #region Поля
        private string _resultXml;
        #endregion

        public string ResultXml
        {
            get { return _resultXml; }
            set { _resultXml = value; }
        }

        public RValidateResult(IScriptState ss)
        {
            ParentTestID = 9999;
            TestID = -1;
            TestDate = DateTime.Now;
            TestSessionID = Convert.ToInt64(ss.OPID);
            WorkID = ss.OFID;

        }
    }
}
