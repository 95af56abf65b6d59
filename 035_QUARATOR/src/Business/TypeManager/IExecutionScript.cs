/*
 * Describes a script to run, identified by its language and by assembly, class and method names,
 * and serialisable and validatable like other business objects.
 */
namespace QUARATOR.Business.TypeManager
{
    using System;
    using System.ComponentModel;
    using QUARATOR.Business.Core;

    public interface IExecutionScript : IXmlSerialaze, IValidateableObject, IDataErrorInfo, IBaseObject, IComparableObject, ICloneable, INotifyPropertyChanged, ICustomTypeDescriptor
    {
        LanguagesOfScript Language { get; }

        string AssemblyName { get; }

        string ClassName { get; }

        string MethodName { get; }
    }
}
