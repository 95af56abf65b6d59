namespace QUARATOR.Business.Financial
{
	using System;

	using QUARATOR.Core;

	using QUARATOR.Business.Core;

    /// <summary>
    /// Типовая операция.
    /// См. ТАБЛИЦА tpdn (типовые учетные документы).
    /// </summary>
    public interface ITypicalOperationDocument : QUARATOR.Business.Core.IObject, QUARATOR.Business.Core.IObjectReference, QUARATOR.Business.Core.IBDObjectReference, QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor, QUARATOR.Business.Core.IBaseObject, QUARATOR.Business.Core.IComparableObject, ICloneable, System.ComponentModel.INotifyPropertyChanged, QUARATOR.Business.Core.IValidateableObject, System.ComponentModel.ICustomTypeDescriptor, System.ComponentModel.IDataErrorInfo, QUARATOR.Business.Core.IXmlSerialaze, QUARATOR.Business.Core.IName
    {

		#region Коллекции назначений
		/// <summary>
		/// Типовой экономического содержания.
		/// </summary>
		IAssignmentCollection AssignmentCollection { get; }
		#endregion

		#region Нумератор
		/// <summary>
		/// Нумератор т.д.
		/// </summary>
		ITemplate NumberTemplate { get; }
		#endregion

		#region Кассовые символы
		/// <summary>
		/// Кассовый символ по умолчанию.
		/// </summary>
		string DefaultCashSymbol { get; }

		/// <summary>
		/// Коллекция кассовых символов данного типового документа.
		/// </summary>
		ICashSymbolCollection CashSymbolCollection { get; }
		#endregion

		#region Функции доступа к свойствам в базе
		/// <summary>
		/// Признак того, что тип операции - кассовый.
		/// </summary>
		bool IsCash { get; }
		#endregion

		/// <summary>
		/// Parent typical document. IsCash and CashFlags may be taken from it.
		/// </summary>
		ITypicalOperationDocument ParentTypicalOperationDocument { get; }

        /// <summary>
        /// Bit flags of the cash symbol. Unknown is -1, so test bits only after ruling Unknown out.
        /// </summary>
        RCashFlags CashFlags { get; }
                
        /// <summary>
        /// Признак того, что тип операции - стандартный.
        /// </summary>
        bool IsStandard { get; }
    }
}
