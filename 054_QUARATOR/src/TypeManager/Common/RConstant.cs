using System.Security;
using System.Text;
using QUARATOR.Business.TypeManager;

namespace QUARATOR.TypeManager.Common
{
    /// <summary>
    /// A constant argument of a condition: its value is written into the expression as a literal
    /// of its domain, and it needs no variable when the script is evaluated.
    /// </summary>
    public class RConstant : RVariable
    {
        /// <summary>
        /// For loading from XML: the description and value come from the node.
        /// </summary>
        public RConstant()
        {
            _variableType = VariableType.Constant;
        }

        public RConstant(IVariableDescription variableDescription)
            : base(variableDescription)
        {
            _variableType = VariableType.Constant;
        }

        /// <summary>
        /// Adds the description, which loading reads back to rebuild the constant's description.
        /// </summary>
        protected override StringBuilder GetAttr()
        {
            StringBuilder sb = base.GetAttr();
            sb.Append(string.Format("Description=\"{0}\" ", SecurityElement.Escape(Description ?? string.Empty)));
            return sb;
        }
    }
}
