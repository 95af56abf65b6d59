namespace QUARATOR.Business.Money
{
    using System;

    /// <summary>
    /// Валюта.
    /// </summary>
    public interface ICurrency : QUARATOR.Business.Core.IObject, QUARATOR.Business.Core.IObjectReference, QUARATOR.Business.Core.IBDObjectReference, QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor, QUARATOR.Business.Core.IBaseObject, QUARATOR.Business.Core.IComparableObject, System.ICloneable, System.ComponentModel.INotifyPropertyChanged, QUARATOR.Business.Core.IValidateableObject, System.ComponentModel.ICustomTypeDescriptor, System.ComponentModel.IDataErrorInfo, QUARATOR.Business.Core.IXmlSerialaze, QUARATOR.Business.Core.IName
    {
		/// <summary>
		/// Сокращенное наименование.
		/// </summary>		
		string ShortName { get; set; }

        /// <summary>
        /// Marks a service currency.
        /// </summary>
        Boolean IsService { get; }

		/// <summary>
		/// Код страны регистрации ценной бумаги.
		/// </summary>
		Int32 CRRM { get; }

		/// <summary>
		/// Количество.
		/// </summary>
		Decimal CRCF { get; }

		/// <summary>
		/// Marks a precious metal. The manager's PreciousMetalCollection groups these.
		/// </summary>
		Boolean IsPreciousMetal { get; }

		/// <summary>
		/// Символ.
		/// </summary>		
		String Symbol { get; }
	}
}
