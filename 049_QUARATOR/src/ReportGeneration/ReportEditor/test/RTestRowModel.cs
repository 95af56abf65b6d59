/*
 * Declares a test tree: a test with a name, description, categories, child tests, a kind and a
 * result, and a result that yields an XMLNode plus nested results.
 */
using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Word;
using QUARATOR.ViewModel.Core;
using QUARATOR.Core;

namespace QUARATOR.ReportGeneration.ReportEditor.test
{
    public interface IRTest
    {
        string TestName { get; }
        string Description { get; set; }
        IList<String> Categories { get; }
        IList<IRTest> Tests { get; }
        RTestType TestType { get; }
        ITestResult TestResult { get; }

    }


    public interface ITestResult
    {
        XMLNode GetResult();
        IList<ITestResult> Results { get; }
    }

    public enum RTestType
    {
        Report, 
        Операtion, 
        Phase
    }
}
