using QUARATOR.Business.TypeManager;

namespace QUARATOR.TypeManager.Common
{
    /// <summary>
    /// A possible value of a domain written in a condition as "Domain.Value": it stands for the
    /// value itself, described by the domain.
    /// </summary>
    public class REnumValue : RPossibleValue
    {
        public REnumValue(IDomain domain, object value)
            : base(new RVariableDescription(domain.Name, domain.Description, domain), value, null, null)
        {
            _variableType = VariableType.REnum;
        }
    }
}
