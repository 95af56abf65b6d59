namespace QUARATOR.FinancialMonitoring.Oes
{
    /// <summary>
    /// Details of the termination of an agreement.
    /// </summary>
    public interface ITerminateAgreementInfo : IRejectEventInfo, IH09Table, QUARATOR.Business.Core.IObject, QUARATOR.Business.Core.IObjectReference, QUARATOR.Business.Core.IBDObjectReference, QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor, QUARATOR.Business.Core.IBaseObject, QUARATOR.Business.Core.IComparableObject, System.ICloneable, System.ComponentModel.INotifyPropertyChanged, QUARATOR.Business.Core.IValidateableObject, System.ComponentModel.ICustomTypeDescriptor, System.ComponentModel.IDataErrorInfo, QUARATOR.Business.Core.IXmlSerialaze, QUARATOR.Business.Core.IName
    {
    }
}
