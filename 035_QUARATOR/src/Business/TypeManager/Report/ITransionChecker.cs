/*
 * Checks the selected items and the named parameter values against Code; IsCSharp tells whether
 * that code is C#.
 */
namespace QUARATOR.Business.TypeManager.Report
{
    using System.Collections;
    using System.Collections.Generic;

    using QUARATOR.Core;

    public interface ITransionChecker
    {
        bool IsCSharp { get; }
        string Code { get; }

        bool Check(IList selectedItems, List<INamedValue> param);
    }
}
