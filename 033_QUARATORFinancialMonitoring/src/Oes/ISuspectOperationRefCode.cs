namespace QUARATOR.FinancialMonitoring.Oes
{
    /// <summary>
    /// A code of the suspicious-operations list.
    /// </summary>
    public interface ISuspectOperationRefCode : ISuspectOperationRefCodeBase, QUARATOR.Business.Core.IBaseObject, QUARATOR.Business.Core.IComparableObject, System.ICloneable, System.ComponentModel.INotifyPropertyChanged, QUARATOR.Business.Core.IValidateableObject, System.ComponentModel.ICustomTypeDescriptor, System.ComponentModel.IDataErrorInfo, QUARATOR.Business.Core.IXmlSerialaze
    {
    }
}
