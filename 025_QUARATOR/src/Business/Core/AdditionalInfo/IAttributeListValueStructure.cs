using QUARATOR.Core;

namespace QUARATOR.Business.Core.AdditionalInfo
{
    /// <summary>
    /// Списочное значение атрибута структурного типа; its items form a tree.
    /// </summary>
    public interface IAttributeListValueStructure : IAttributeListValue, ITreeModel
    {
    }
}
