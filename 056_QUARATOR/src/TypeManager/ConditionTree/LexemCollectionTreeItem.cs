/*
 * Defines the And/Or delimiter for text conditions, and the contract for an owner exposing an
 * RLexomCollection with its available variables.
 */
using System.Collections.Generic;
using System.Windows;
using QUARATOR.Business.TypeManager;

namespace QUARATOR.TypeManager.ConditionTree
{
    public enum RTextConditionDelimiter
    {
        And,
        Or
    }

    public interface ILexomCollectionParent
    {
        RLexomCollection LexomCollection { get;}
        ICollection<IVariableDescription> AvailableVariables { get; }
    }
}
