using QUARATOR.Activity.Core;

namespace QUARATOR.Activity.ReportGeneration
{
    /// <summary>
    /// Activity of the report filter: it gets the report ("Report"), the parameter collection
    /// ("ParameterCollection") and the filter form ("FilterFormXaml") as its start parameters and
    /// edits the collection in place; a Complete result means the user accepted the filter.
    /// Resolved through the service locator.
    /// </summary>
    public interface IFilterActivity : IVisualActivity
    {
    }
}
