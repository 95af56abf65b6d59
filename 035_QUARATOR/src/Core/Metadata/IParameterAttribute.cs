/*
 * Wraps an attribute as a parameter, exposing the wrapped IAttribute and an ordered list of
 * tokens. Its base interfaces add comparison, cloning, property change notification, validation,
 * custom type description, data error info and the IXmlSerialaze contract.
 */
namespace QUARATOR.Core.Metadata {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Security;
    using System.Security.Permissions;
    using System.Security.Principal;
    using System.Windows;
    using System.ComponentModel;
    using QUARATOR.Business.TypeManager;
    using QUARATOR.Core;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.Common;
    using QUARATOR.Business.Core;



    public interface IParameterAttribute : IBaseObject, IComparableObject, ICloneable, INotifyPropertyChanged, IValidateableObject, ICustomTypeDescriptor, IDataErrorInfo, IXmlSerialaze{
        IAttribute Attribute { get;}
        IList<IParameterAttributeToken> Tokens { get;}
    }
}
