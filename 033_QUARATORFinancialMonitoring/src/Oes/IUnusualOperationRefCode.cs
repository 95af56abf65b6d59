namespace QUARATOR.FinancialMonitoring.Oes
{
    /// <summary>
    /// A code of the unusual-operations list.
    /// </summary>
    public interface IUnusualOperationRefCode : ISuspectOperationRefCodeBase, QUARATOR.Business.Core.IBaseObject, QUARATOR.Business.Core.IComparableObject, System.ICloneable, System.ComponentModel.INotifyPropertyChanged, QUARATOR.Business.Core.IValidateableObject, System.ComponentModel.ICustomTypeDescriptor, System.ComponentModel.IDataErrorInfo, QUARATOR.Business.Core.IXmlSerialaze
    {
    }
}
