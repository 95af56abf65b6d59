/*
 * Declares two property contracts for view models: the first adds ids, an operation-day date, a
 * number and a creation date on top of many business-core and component-model interfaces; the
 * second stands alone, with a payment-document id, type, status and date.
 */
using System;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    public interface IUFEBMED : Business.Core.IObject,
        Business.Core.IObjectReference,
        Business.Core.IBDObjectReference,
        Business.Core.AdditionalInfo.IDynamicTypeDescriptor,
        Business.Core.IBaseObject,
        Business.Core.IComparableObject,
        System.ICloneable,
        System.ComponentModel.INotifyPropertyChanged,
        Business.Core.IValidateableObject,
        System.ComponentModel.ICustomTypeDescriptor,
        System.ComponentModel.IDataErrorInfo,
        Business.Core.IXmlSerialaze,
        Business.Core.IName
    {
        System.Decimal ClobId { get; set; }
        System.DateTime OperDayDate { get; set; }
        System.Decimal ParentId { get; set; }
        System.Decimal EDNumber { get; set; }
        System.DateTime CreateDate { get; set; }
    }
    public interface IUFEBMEPD
    {
        System.Decimal PayDocumentID { get; set; }
        long PayDocumentTypeID { get; set; }
        System.Decimal Status { get; set; }
        System.DateTime OperDayDate { get; set; }
        /// <summary>
        /// Get-only here, so callers holding this interface can read the number but never assign
        /// it.
        /// </summary>
        string EPDNumber { get; }
    }
}
