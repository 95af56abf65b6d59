namespace QUARATOR.FinancialMonitoring.Oes
{
    /// <summary>
    /// A message about frozen (blocked) assets.
    /// </summary>
    public interface IOesFreezeAssets : IOesBase, QUARATOR.Business.Core.IBusinessObject<OesState>, QUARATOR.Business.Core.IBusinessObject, QUARATOR.Business.Core.IObject, QUARATOR.Business.Core.IObjectReference, QUARATOR.Business.Core.IBDObjectReference, QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor, QUARATOR.Business.Core.IBaseObject, QUARATOR.Business.Core.IComparableObject, System.ICloneable, System.ComponentModel.INotifyPropertyChanged, QUARATOR.Business.Core.IValidateableObject, System.ComponentModel.ICustomTypeDescriptor, System.ComponentModel.IDataErrorInfo, QUARATOR.Business.Core.IXmlSerialaze, QUARATOR.Business.Core.IName
    {
    }
}
