/*
 * Sets out the shared account contract: names and descriptive data, open and close dates, owner
 * and bank links, balances and turnovers, validation, and number and key generation. Callers read
 * balances through Rest and through AccountRest and AccountTurn, which take an enum kind plus
 * optional dates, so one call chooses both the figure and the period. Validation and number
 * generation both take an IRSaveProvider. GenerateAccountNumber reports problems through an out
 * IErrorCollection, and its return value carries the number.
 */
namespace QUARATOR.Business.Financial
{
	using System;
	using QUARATOR.Core;

    using QUARATOR.Business.BankTopology;
    using QUARATOR.Business.Client;
    using QUARATOR.Business.Money;

    using QUARATOR.Common;

    using QUARATOR.Collection;

	using QUARATOR.Business.Core;

    public interface IBaseAccount : QUARATOR.Business.Core.IBusinessObject<QUARATOR.Business.Financial.AccountState>, QUARATOR.Business.Core.IBusinessObject, QUARATOR.Business.Core.IObject, QUARATOR.Business.Core.IObjectReference, QUARATOR.Business.Core.IBDObjectReference, QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor, QUARATOR.Business.Core.IBaseObject, QUARATOR.Business.Core.IComparableObject, ICloneable, System.ComponentModel.INotifyPropertyChanged, QUARATOR.Business.Core.IValidateableObject, System.ComponentModel.ICustomTypeDescriptor, System.ComponentModel.IDataErrorInfo, QUARATOR.Business.Core.IXmlSerialaze, QUARATOR.Business.Core.IName, QUARATOR.Business.Core.IStateableObject<QUARATOR.Business.Financial.AccountState>
    {
        /// <summary>
        /// Наименование счета.
        /// </summary>		
        String Name { get; set; }

        ICurrency Currency { get; set; }

        String MetricValue { get; set; }

        /// <summary>
        /// Дата открытия.
        /// </summary>		
        DateTime? StartDate { get; set; }

        /// <summary>
        /// Дата закрытия.
        /// </summary>		
        DateTime? CloseDate { get; set; }

        IConsolidatedAccount ConsolidatedAccount { get; set; }

        /// <summary>
        /// OwnerId and OwnerTypeID are nullable decimals next to the Owner reference below; the
        /// interface does not tie them together, so implementations decide how they stay
        /// consistent.
        /// </summary>
        Decimal? OwnerId { get; set; }

        Decimal? OwnerTypeID { get; set; }

        IDepartment OwnerDepartment { get; set; }

        IBank SettlementBank { get; set; }

        /// <summary>
        /// Счет бухгалтерского баланса
        /// </summary>
        String BalanceAccountNumber { get; set; }

        String Comment { get; set; }

        /// <summary>
        /// Both validation methods take the same IRSaveProvider and return their findings as an
        /// IErrorCollection rather than throwing.
        /// </summary>
        IErrorCollection Validate(IRSaveProvider provider);

        IErrorCollection ValidateBeforeSaving(IRSaveProvider provider);

        ISum Rest { get; }
        /// <summary>
        /// The date is nullable, and the one-argument overload below omits it altogether.
        /// </summary>
        ISum AccountRest(AccountRestTypes accountRestType, DateTime? accountRestDate);
        ISum AccountRest(AccountRestTypes accountRestType);
        /// <summary>
        /// Turnover for a period bounded by two nullable dates, of the kind chosen by
        /// accountTurnType.
        /// </summary>
        ISum AccountTurn(AccountTurnTypes accountTurnType, DateTime? accountTurnStartDate, DateTime? accountTurnEndDate);

        QUARATOR.Business.Core.IObject Owner { get; set; }

        int? ObjectTag { get; }

        bool IsCashAccount { get; set; }

        bool IsLoanDebtAccount { get; set; }

        /// <summary>
        /// Вычисляет ключ счета.
        /// </summary>
        /// <param name="sAccountNumber">
        /// Номер счета. 
        /// </param>
        /// <param name="sBIK">
        /// БИК банка
        /// </param>
        String GenerateAccountKey(string sAccountNumber, string sBIK, AccountLocationType accountLocation);

        /// <summary>
        /// Автоматичсекий присвоение номер счету
        /// </summary>
        string GenerateAccountNumber(string AccountNumberTemplate, IRSaveProvider pConnection, out IErrorCollection errorCollection);

        /// <summary>
        /// Typed as IBaseAccountType, so it can hold either an IAccountType or an
        /// IConsolidatedAccountType, since both extend IBaseAccountType.
        /// </summary>
        IBaseAccountType AccountType { get; set; }
    }
}
