/*
 * Declares an account contract that extends the base account with AccountState as its state type
 * and adds one operation that loads the account type from a data record.
 */
namespace QUARATOR.Business.Financial
{
    using System;
    using System.Data;

    /// <summary>
    /// Every interface listed after IBaseAccount is already inherited through IBaseAccount, so
    /// repeating them here adds nothing to the contract.
    /// </summary>
    public interface IAccount : QUARATOR.Business.Financial.IBaseAccount, QUARATOR.Business.Core.IBusinessObject<QUARATOR.Business.Financial.AccountState>, QUARATOR.Business.Core.IBusinessObject, QUARATOR.Business.Core.IObject, QUARATOR.Business.Core.IObjectReference, QUARATOR.Business.Core.IBDObjectReference, QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor, QUARATOR.Business.Core.IBaseObject, QUARATOR.Business.Core.IComparableObject, ICloneable, System.ComponentModel.INotifyPropertyChanged, QUARATOR.Business.Core.IValidateableObject, System.ComponentModel.ICustomTypeDescriptor, System.ComponentModel.IDataErrorInfo, QUARATOR.Business.Core.IXmlSerialaze, QUARATOR.Business.Core.IName, QUARATOR.Business.Core.IStateableObject<QUARATOR.Business.Financial.AccountState>
    {
        /// <summary>
        /// Takes an IDataRecord, so the current row of any IDataReader can be passed in.
        /// </summary>
        void LoadAccountType(IDataRecord reader);

    }
}
