/*
 * Describes a value domain arranged as a hierarchy of parent and child domains, classified by kind
 * flags and a primitive type, with structure elements for composite domains and possible values
 * inherited from IHavePossibleValues.
 */
namespace QUARATOR.Business.TypeManager
{
    using System.Collections.Generic;
    using QUARATOR.Business.Core;

    public interface IDomain : IBDObjectReference, IName, IHavePossibleValues
    {
        ICollection<INamedValueDescription> StructureElements { get; }
        IDomainCollection AllChildren { get; }
        IDomainCollection Children { get; }
        string Description { get; }
        bool HasChildren { get; }
        bool IsBinary { get; }
        bool IsBoolean { get; }
        bool IsComparableRoot { get; }
        bool IsDate { get; }
        bool IsImage { get; }
        bool IsNumber { get; }
        bool IsObject { get; }
        bool IsSealed { get; }
        bool IsStandard { get; }
        bool IsString { get; }
        bool IsStructure { get; }
        bool IsSumma { get; }
        IDomain Parent { get; }
        RPrimitiveTypes PrimitiveType { get; }
        /// <summary>
        /// Takes another domain and answers whether the two are comparable; the rule itself lives
        /// in each implementation.
        /// </summary>
        bool IsComparableWith(IDomain domain);
    }
}
