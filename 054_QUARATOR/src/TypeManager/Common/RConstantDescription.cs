using QUARATOR.Business.TypeManager;

namespace QUARATOR.TypeManager.Common
{
    /// <summary>
    /// Description of a constant offered among the choices of an argument: choosing it puts an
    /// <see cref="RConstant"/> of its domain in the argument's place, whose value the user types in.
    /// </summary>
    public class RConstantDescription : RVariableDescription
    {
        public RConstantDescription(string name, string description, IDomain domain)
            : base(name, description, domain)
        {
        }
    }
}
