/*
 * Holds the errors recorded against one named card property. The error list is created lazily on
 * first access and the same instance is reused afterwards, so the constructor's Clear call both
 * creates the list and leaves it empty. Setting PropertyName raises a change notification for that
 * property.
 */
using QUARATOR.Core;
using QUARATOR.Common;

namespace QUARATOR.Business.Card
{
    /// <summary>
    /// Представляет ошибки свойств карты
    /// </summary>
    public class RCardValidationError : QUARATOR.Common.RBaseObject, ICardValidationError
    {
        private string propertyName;

        private IErrorCollection errors;

        public RCardValidationError(string propertyName)
        {
            this.PropertyName = propertyName;
            Errors.Clear();
        }

        public string PropertyName
        {
            get
            {
                return this.propertyName;
            }
            set
            {
                this.propertyName = value;
                RaisePropertyChanged(() => PropertyName);
            }
        }

        public IErrorCollection Errors
        {
            get
            {
                if (this.errors == null)
                {
                    this.errors = new RErrorCollection();
                }

                return this.errors;
            }
        }
    }
}
