using System.Collections.Generic;
using QUARATOR.Business.TypeManager;

namespace QUARATOR.TypeManager.Common
{
    /// <summary>
    /// Lookups in the variables available to a condition and in the script realizations of a
    /// description.
    /// </summary>
    public static class VariableDescriptionExt
    {
        /// <summary>
        /// The realization written in the given language, or null when there is none.
        /// </summary>
        public static IExecutingExpression FindRealization(this ICollection<IExecutingExpression> expressions, LanguagesOfScript language)
        {
            if (expressions != null)
            {
                foreach (IExecutingExpression expression in expressions)
                {
                    if (expression != null && expression.Language == language)
                    {
                        return expression;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The first variable with the given name, ignoring case, or null.
        /// </summary>
        public static IVariableDescription FindByName(this ICollection<IVariableDescription> variables, string name)
        {
            if (variables != null)
            {
                foreach (IVariableDescription variable in variables)
                {
                    if (variable != null && string.Compare(variable.Name, name, true) == 0)
                    {
                        return variable;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The domain with the given name, ignoring case, among the domains of the variables, or
        /// null.
        /// </summary>
        public static IDomain FindDomain(this ICollection<IVariableDescription> variables, string domainName)
        {
            if (variables != null)
            {
                foreach (IVariableDescription variable in variables)
                {
                    if (variable != null && variable.Domain != null && string.Compare(variable.Domain.Name, domainName, true) == 0)
                    {
                        return variable.Domain;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The variables, other than the given one, whose values can be compared with it.
        /// </summary>
        public static List<IVariableDescription> GetComparable(this ICollection<IVariableDescription> variables, IVariableDescription variable)
        {
            List<IVariableDescription> comparable = new List<IVariableDescription>();
            foreach (IVariableDescription other in variables)
            {
                if (other != null && other != variable && other.IsComparableWith(variable))
                {
                    comparable.Add(other);
                }
            }
            return comparable;
        }
    }
}
