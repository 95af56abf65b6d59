/*
 * Holds the fields shared by IAccountType and IConsolidatedAccountType: a balance account number,
 * a number template and a number pattern, a member type code, a flags string and a comment. Flags
 * and ParentAccountType are read-only, and the rest are settable. Code that needs only these
 * shared fields can work through IBaseAccount.AccountType without knowing which kind it holds.
 */
namespace QUARATOR.Business.Financial
{
    using System;    

    using Core;
    using QUARATOR.Business.Core;

    public interface IBaseAccountType : QUARATOR.Business.Core.IObject, QUARATOR.Business.Core.IObjectReference, QUARATOR.Business.Core.IBDObjectReference, QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor, QUARATOR.Business.Core.IBaseObject, QUARATOR.Business.Core.IComparableObject, ICloneable, System.ComponentModel.INotifyPropertyChanged, QUARATOR.Business.Core.IValidateableObject, System.ComponentModel.ICustomTypeDescriptor, System.ComponentModel.IDataErrorInfo, QUARATOR.Business.Core.IXmlSerialaze, QUARATOR.Business.Core.IName
    {
        /// <summary>
        /// Счет бухгалтерского баланса.
        /// </summary>		
        String BalanceAccountNumber { get; set; }

        /// <summary>
        /// Шаблон номера счета.
        /// </summary>	
        String AccountNumberTemplate { get; set; }

        /// <summary>
        /// Маска номера счета.
        /// </summary>	
        String AccountNumberPattern { get; set; }

		/// <summary>
		/// Класс системных субсчетов.
		/// </summary>
        Decimal MemberType { get; set; }

        #region Функции

        /// <summary>
        /// Получить строку-массив флагов.
        /// </summary>
        String Flags { get; }

        #endregion

        /// <summary>
        /// Read-only link to another type of the same interface, so account types can form a chain
        /// of parents.
        /// </summary>
        IBaseAccountType ParentAccountType { get; }

        String Comment { get; set; }
    }
}
