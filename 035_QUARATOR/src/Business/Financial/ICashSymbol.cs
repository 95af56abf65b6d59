/*
 * Models a read-only cash symbol with a code, a description and two permissions, one for income
 * and one for withdrawal. Those two mirror in name the CanIncome and CanWithdraw bits of
 * RCashFlags. ICashSymbolCollection looks symbols up either by code alone or by code and name.
 */
namespace QUARATOR.Business.Financial
{
    using System;

    using Core;
    using QUARATOR.Common;

    /// <summary>
    /// Кассовый символ.
    /// См. ТАБЛИЦА tdkkcsv.
    /// </summary>
    public interface ICashSymbol : QUARATOR.Business.Core.IObject, QUARATOR.Business.Core.IObjectReference, QUARATOR.Business.Core.IBDObjectReference, QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor, QUARATOR.Business.Core.IBaseObject, QUARATOR.Business.Core.IComparableObject, ICloneable, System.ComponentModel.INotifyPropertyChanged, QUARATOR.Business.Core.IValidateableObject, System.ComponentModel.ICustomTypeDescriptor, System.ComponentModel.IDataErrorInfo, QUARATOR.Business.Core.IXmlSerialaze, QUARATOR.Business.Core.IName
    {
		/// <summary>
		/// Описание кассового символа.
		/// </summary>
		string Description { get; }

        String Code { get; }

        /// <summary>
        /// Boolean pair; both can be true, so a symbol may allow income and withdrawal at once.
        /// </summary>
        Boolean IsCanIncome { get; }

        Boolean IsCanWithdraw { get; }
    }
}
