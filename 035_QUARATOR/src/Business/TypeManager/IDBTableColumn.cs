/*
 * Describes a table column as a domain, linked to its table and carrying its Oracle type, size
 * limits and mandatory flag.
 */
namespace QUARATOR.Business.TypeManager
{
    using QUARATOR.Business.Core;

    public interface IDBTableColumn : IDomain, IBDObjectReference, IName, IHavePossibleValues
    {
        IDBTableType Table { get; }

        int MaxLength { get; }

        int? Scale { get; }

        OracleDataType OracleDataType { get; }

        bool IsMandatory { get; }
    }
}
