/*
 * An external payment template is the base template plus a settable name, a recipient bank and two
 * operations on a virtual table.
 */
namespace QUARATOR.Business.PaymentTemplate
{
    using System;

    using BankTopology;

    /// <summary>
    /// Типовой шаблон внешнего платежа
    /// </summary>
    public interface IExternalPaymentTemplate : IBasePaymentTemplate, QUARATOR.Business.Core.IBusinessObject, QUARATOR.Business.Core.IObject, QUARATOR.Business.Core.IObjectReference, QUARATOR.Business.Core.IBDObjectReference, QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor, QUARATOR.Business.Core.IBaseObject, QUARATOR.Business.Core.IComparableObject, System.ICloneable, System.ComponentModel.INotifyPropertyChanged, QUARATOR.Business.Core.IValidateableObject, System.ComponentModel.ICustomTypeDescriptor, System.ComponentModel.IDataErrorInfo, QUARATOR.Business.Core.IXmlSerialaze, QUARATOR.Business.Core.IName
    {
        string Name { get; set; }

        /// <summary>
        /// Settable IBank, unlike the string recipient fields inherited from the base.
        /// </summary>
        IBank RecipientBank { get; set; }
        
        /// <summary>
        /// ClearVirtualTableN54 and SaveVirtualTableN54 form a pair on the same table; neither
        /// takes arguments nor returns a value.
        /// </summary>
        void ClearVirtualTableN54();

        void SaveVirtualTableN54();
    }
}
