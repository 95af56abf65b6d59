/*
 * Extends parameter metadata with the parameter's place in a report: the owning report, its order
 * number, its group name, flags for object id and object type, and a late-loading flag for
 * possible values.
 */
namespace QUARATOR.Business.TypeManager.Report
{
    using QUARATOR.Business.Core;
    using QUARATOR.Business.Core.AdditionalInfo;
    using QUARATOR.Collection;
    using QUARATOR.Core;

    ///<summary>
    ///Параметр отчета
    ///</summary>

    public interface IReportParameter : INamedValueDescription,
        IBaseObject, IObject, IObjectReference, IDynamicTypeDescriptor, IXmlSerialaze, IParameterMetaData
    {
        IReport Report { get; }

        int OrderNumber { get; }

        string ParameterGroup { get; }

        bool IsObjectID { get; }

        bool IsObjectType { get; }

        bool LateLoadPossibleValues { get; }
    }
}
