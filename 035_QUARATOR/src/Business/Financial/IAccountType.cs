/*
 * Describes an account type on top of IBaseAccountType: text descriptions, an open mode, a number
 * mask, boolean flags, numeric codes and an attached metric. The descriptions, mode, mask and
 * ActivPassiv are read-only. The flags, codes and metric have setters, so they can be changed on
 * an existing object.
 */
namespace QUARATOR.Business.Financial
{
	using System;

    public interface IAccountType : QUARATOR.Business.Financial.IBaseAccountType, QUARATOR.Business.Core.IObject, QUARATOR.Business.Core.IObjectReference, QUARATOR.Business.Core.IBDObjectReference, QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor, QUARATOR.Business.Core.IBaseObject, QUARATOR.Business.Core.IComparableObject, ICloneable, System.ComponentModel.INotifyPropertyChanged, QUARATOR.Business.Core.IValidateableObject, System.ComponentModel.ICustomTypeDescriptor, System.ComponentModel.IDataErrorInfo, QUARATOR.Business.Core.IXmlSerialaze, QUARATOR.Business.Core.IName
    {
		/// <summary>
		/// Краткое описание счета.
		/// </summary>
		string TypeDescription { get; }
        string FullTypeDescription { get; }        

		/// <summary>
		/// Typed as ROpenAccountMode, whose members are Always, Auto, Alter and Manual.
		/// </summary>
		ROpenAccountMode OpenMode { get; }

        string Mask { get; }

        /// <summary>
        /// Признак того, что - технологический Св.
        /// </summary>
        bool IsTechnological { get; set; }

        bool IsTech { get; set; }

        bool IsCheckRemainsCorrectnes { get; set; }

        bool IsCashAccount { get; set; }

        bool IsLinkToSvodAccount { get; set; }

        bool IsKeepBilling { get; set; }

        Decimal CategoryCode { get; set; }

        Int32 OpenMode1 { get; set; }

        Decimal AccSaldoFlag { get; set; }

		/// <summary>
		/// Строковое представление типа субсчета
		/// </summary>
		string ActivPassiv { get; }

        /// <summary>
        /// Метрика типа счета
        /// </summary>
        QUARATOR.Interfaces.IMetric Metric { get; set; }

        /// <summary>
        /// Overload beside the parameterless object.ToString(); the flag chooses between two
        /// renderings.
        /// </summary>
        String ToString(bool IsDebug);
    }
}
