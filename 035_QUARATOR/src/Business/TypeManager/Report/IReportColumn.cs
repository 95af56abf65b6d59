/*
 * Describes one column of a report's result, with flags that mark it as the object id, object
 * type, file name or colour column.
 */
using QUARATOR.Business.Core;
namespace QUARATOR.Business.TypeManager.Report
{
    using QUARATOR.Business.Core.AdditionalInfo;
    using QUARATOR.Collection;

    public interface IReportColumn : IBaseObject, IObject, IObjectReference, IDynamicTypeDescriptor, IXmlSerialaze, INamedValueDescription, IVariableDescription, IName, IHavePossibleValues
    {
        IReport Report { get; }
        string Caption { get; }
        bool IsObjectID { get; }
        bool IsObjectType { get; }
        bool IsFileName { get; }
        bool IsColor { get; }
        /// <summary>
        /// The only settable member here, it links this column to another column as its pair.
        /// </summary>
        IReportColumn PairColumn { get; set; }
    }
}
