/*
 * A text template that can be interpreted in two ways. One form takes an operation date and a
 * token dictionary and returns an IAssignment pairing the result with its template. The other
 * takes an IRSaveProvider and returns a plain string.
 */
namespace QUARATOR.Business.Financial
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    using QUARATOR.Business.Financial;

    using QUARATOR.Collection;
    using QUARATOR.Common;
    using QUARATOR.Core;
    
    using QUARATOR.Business.Core;

    public interface ITemplate : QUARATOR.Business.Core.IObject, QUARATOR.Business.Core.IObjectReference, QUARATOR.Business.Core.IBDObjectReference, QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor, QUARATOR.Business.Core.IBaseObject, QUARATOR.Business.Core.IComparableObject, ICloneable, System.ComponentModel.INotifyPropertyChanged, QUARATOR.Business.Core.IValidateableObject, System.ComponentModel.ICustomTypeDescriptor, System.ComponentModel.IDataErrorInfo, QUARATOR.Business.Core.IXmlSerialaze, QUARATOR.Business.Core.IName
    {
        string Template { get; set; }

        /// <summary>
        /// IAssignmentCollection.Interpret takes the same date and a Dictionary keyed by entry id,
        /// and a Dictionary satisfies IDictionary, so it can pass its arguments on here for each
        /// template.
        /// </summary>
        IAssignment Interpret(DateTime operDate, IDictionary<string, string> hashAnalyticTokens);

        /// <summary>
        /// Returns only the text, without the template pairing that the IAssignment overload gives.
        /// </summary>
        string Interpret(IRSaveProvider pConnection);
    }
}
