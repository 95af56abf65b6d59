/*
 * Contract for an instruction that appends its XAML to a caller's StringBuilder and exposes row,
 * order and usage state on top of many inherited business-object interfaces.
 */
namespace QUARATOR.TypeManager
{
	using System;
	using System.ComponentModel;
    using System.Text;
    using QUARATOR.Business.Core.DataAccess;
    using QUARATOR.Business.Core;

	public interface IXamlInstruction : IBaseObject, IComparableObject, ICloneable, INotifyPropertyChanged, 
        IValidateableObject, ICustomTypeDescriptor, IDataErrorInfo, IXmlSerialaze
	{
        int CurrRow { get; set; }

        bool Using { get; }

        int Order { get; set; }

        void GetXaml(StringBuilder stringBuilder);
	}
}
