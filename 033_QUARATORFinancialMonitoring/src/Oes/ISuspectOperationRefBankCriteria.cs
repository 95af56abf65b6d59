namespace QUARATOR.FinancialMonitoring.Oes
{
    /// <summary>
    /// A criterion of the bank's own list of suspicious operations.
    /// </summary>
    public interface ISuspectOperationRefBankCriteria : ISuspectOperationRefCodeBase, QUARATOR.Business.Core.IBaseObject, QUARATOR.Business.Core.IComparableObject, System.ICloneable, System.ComponentModel.INotifyPropertyChanged, QUARATOR.Business.Core.IValidateableObject, System.ComponentModel.ICustomTypeDescriptor, System.ComponentModel.IDataErrorInfo, QUARATOR.Business.Core.IXmlSerialaze
    {
    }
}
