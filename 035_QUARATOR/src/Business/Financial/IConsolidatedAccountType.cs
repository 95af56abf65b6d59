/*
 * Describes the consolidated account type, an IBaseAccountType that adds a saldo-side flag, a
 * default state, a cash-account marker and a turnover-management marker, all of them settable. It
 * is a separate branch from IAccountType, since both extend IBaseAccountType directly.
 * IBaseAccount.AccountType can therefore hold either kind.
 */
namespace QUARATOR.Business.Financial
{
    using System;

    using QUARATOR.Common;
    using QUARATOR.Core;

    using QUARATOR.Business.Core;

    public interface IConsolidatedAccountType : QUARATOR.Business.Financial.IBaseAccountType, QUARATOR.Business.Core.IObject, QUARATOR.Business.Core.IObjectReference, QUARATOR.Business.Core.IBDObjectReference, QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor, QUARATOR.Business.Core.IBaseObject, QUARATOR.Business.Core.IComparableObject, ICloneable, System.ComponentModel.INotifyPropertyChanged, QUARATOR.Business.Core.IValidateableObject, System.ComponentModel.ICustomTypeDescriptor, System.ComponentModel.IDataErrorInfo, QUARATOR.Business.Core.IXmlSerialaze, QUARATOR.Business.Core.IName
	{
		/// <summary>
		/// Признак активности/пассивности счета.
		/// </summary>
		ConsolidatedAccountSaldoFlagType AccountSaldoFlag { get; set; }

		/// <summary>
		/// Состояние Сч. по умолчанию.
		/// </summary>
		ConsolidatedAccountState State { get; set; }

		/// <summary>
		/// Признак кассового счета.
		/// </summary>
		bool IsCashAccount { get; set; }

		/// <summary>
		/// Признак несчетного обслуживания.
		/// </summary>
		bool IsAccountTurnManaged { get; set; }
	}
}
