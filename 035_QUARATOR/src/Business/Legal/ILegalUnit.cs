/*
 * A read-only unit tied to a legal entity, made of an emboss name, a bank code, an object tag and
 * the owning ILegal. The Owner link leads from the unit to the full legal record.
 */
namespace QUARATOR.Business.Legal
{
	using System;

    using QUARATOR.Business.Client;

    public interface ILegalUnit : QUARATOR.Business.Core.IObject, QUARATOR.Business.Core.IObjectReference, QUARATOR.Business.Core.IBDObjectReference, QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor, QUARATOR.Business.Core.IBaseObject, QUARATOR.Business.Core.IComparableObject, ICloneable, System.ComponentModel.INotifyPropertyChanged, QUARATOR.Business.Core.IValidateableObject, System.ComponentModel.ICustomTypeDescriptor, System.ComponentModel.IDataErrorInfo, QUARATOR.Business.Core.IXmlSerialaze, QUARATOR.Business.Core.IName
    {
        String CompanyEmbossName { get; }        

        ILegal Owner { get; }

		String CompanyBankCode { get; }

		/// <summary>
		/// Nullable int, so a unit may carry no tag.
		/// </summary>
		int? ObjectTag { get; }
    }
}
