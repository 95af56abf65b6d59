/*
 * Models validation failures grouped by property: each entry pairs a property name with its
 * errors, and the collection adds single errors, error sets, entries or whole collections and
 * offers a combined AllErrors view.
 */
using System.Collections.Generic;
using QUARATOR.Business.Core;
using QUARATOR.Data.Core;
using QUARATOR.Core;
using QUARATOR.Core.Security;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Core.Data.Library;

namespace QUARATOR.Business.Card
{
    public interface ICardValidationError
        : IBaseObject
    {
        #region Properties

        string PropertyName
        {
            get;
        }

        IErrorCollection Errors
        {
            get;
        }

        #endregion
    }

    public interface ICardValidationErrorCollection : IList<ICardValidationError>
    {
        ICardValidationError FindByPropertyName(string propertyName);

        /// <summary>
        /// The overloads accept one error, an error set, a ready entry, or another collection.
        /// </summary>
        void AddError(string propertyName, IError error);
        void AddError(string propertyName, IErrorCollection errors);

        void AddError(ICardValidationError errors);
        void AddError(ICardValidationErrorCollection errors);

        IErrorCollection AllErrors { get; }
    }
}
