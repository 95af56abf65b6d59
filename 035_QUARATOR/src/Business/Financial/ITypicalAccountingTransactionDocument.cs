namespace QUARATOR.Business.Financial
{
	using System;

	using QUARATOR.Core;

	using QUARATOR.Business.Core;

    /// <summary>
    /// Типовой учетный документ.
    /// </summary>
    public interface ITypicalAccountingTransactionDocument : QUARATOR.Business.Core.IObject, QUARATOR.Business.Core.IObjectReference, QUARATOR.Business.Core.IBDObjectReference, QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor, QUARATOR.Business.Core.IBaseObject, QUARATOR.Business.Core.IComparableObject, ICloneable, System.ComponentModel.INotifyPropertyChanged, QUARATOR.Business.Core.IValidateableObject, System.ComponentModel.ICustomTypeDescriptor, System.ComponentModel.IDataErrorInfo, QUARATOR.Business.Core.IXmlSerialaze, QUARATOR.Business.Core.IName
    {

        #region Коллекции назначений
        /// <summary>
        /// Типовой экономического содержания.
        /// </summary>
        IAssignmentCollection AssignmentTemplateCollection { get; }

        /// <summary>
        /// Полное экономического содержания.
        /// </summary>
        IAssignmentCollection EconomicContentTemplateCollection { get; }        
        #endregion
    }
}
