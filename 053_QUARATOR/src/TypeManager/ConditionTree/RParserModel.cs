using QUARATOR.Core;

namespace QUARATOR.TypeManager.ConditionTree
{
    /// <summary>
    /// Model shown by RParserView; the view hands it to its text editor as data context
    /// </summary>
    public class RParserModel : ObservableObject
    {
    }
}
