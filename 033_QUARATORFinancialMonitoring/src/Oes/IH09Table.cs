namespace QUARATOR.FinancialMonitoring.Oes
{
    /// <summary>
    /// Operation details of an OES, stored in table H09 under the OES's ID.
    /// </summary>
    public interface IH09Table : QUARATOR.Business.Core.IObject, QUARATOR.Business.Core.IObjectReference, QUARATOR.Business.Core.IBDObjectReference, QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor, QUARATOR.Business.Core.IBaseObject, QUARATOR.Business.Core.IComparableObject, System.ICloneable, System.ComponentModel.INotifyPropertyChanged, QUARATOR.Business.Core.IValidateableObject, System.ComponentModel.ICustomTypeDescriptor, System.ComponentModel.IDataErrorInfo, QUARATOR.Business.Core.IXmlSerialaze, QUARATOR.Business.Core.IName
    {
    }
}
