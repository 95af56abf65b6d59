namespace QUARATOR.Business.Payment
{
	using System;
    using Money;
    using Core;

	/// <summary>
	/// Базовый интерфейс для электронного документа и копировального аппарата.
	/// </summary>
	public interface IBaseRemittance : QUARATOR.Business.Core.IBusinessObject, QUARATOR.Business.Core.IObject, QUARATOR.Business.Core.IObjectReference, QUARATOR.Business.Core.IBDObjectReference, QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor, QUARATOR.Business.Core.IBaseObject, QUARATOR.Business.Core.IComparableObject, ICloneable, System.ComponentModel.INotifyPropertyChanged, QUARATOR.Business.Core.IValidateableObject, System.ComponentModel.ICustomTypeDescriptor, System.ComponentModel.IDataErrorInfo, QUARATOR.Business.Core.IXmlSerialaze, QUARATOR.Business.Core.IName
	{
		/// <summary>
		/// Комментарий.
		/// </summary>
		string Comment { get; set; }

		/// <summary>
		/// Дата создания документа.
		/// </summary>
		DateTime CreateDate { get; set; }

		/// <summary>
		/// Дата документа.
		/// </summary>
		DateTime? Date { get; set; }
		
		/// <summary>
		/// Номер документа.
		/// </summary>
		string Number { get; set; }

		/// <summary>
		/// Сумма платежа.
		/// </summary>
		ISum Sum { get; set; }
	}
}
