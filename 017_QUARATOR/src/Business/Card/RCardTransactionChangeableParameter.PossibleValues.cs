using QUARATOR.Business.TypeManager;
using QUARATOR.Core;

namespace QUARATOR.Business.Card
{
  public partial class RCardTransactionChangeableParameter
  {
    /// <summary>
    /// The values the parameter may take, from its attribute; null when it has no list.
    /// </summary>
    public INamedValueCollection PossibleValues
    {
      get { return HasPossibleValues && attr != null ? attr.PossibleValues : null; }
    }
  }
}
