using System;
using System.Linq;
using QUARATOR.Business.Card;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Collection;

namespace QUARATOR.Business.Card
{
    /// <summary>
    /// Представляет ошибки свойств карты
    /// </summary>
    public class RCardValidationErrorCollection : ObservableCollectionWithViewFactory<ICardValidationError>, ICardValidationErrorCollection
    {
        public RCardValidationErrorCollection()
        {
        }

        /// <summary>
        /// Ищет ошибку среди полей
        /// </summary>
        /// <param name="propertyName">имя свойства</param>
        /// <returns>найденая ошибка или null если такова не найдена</returns>
        public ICardValidationError FindByPropertyName(string propertyName)
        {
            // Compares with Equals, so names are case-sensitive, and an entry with a null
            // PropertyName would throw here.
            return (from e in this where e.PropertyName.Equals(propertyName) select e).FirstOrDefault();
        }

        /// <summary>
        /// Добавляет ошибку к существующему полю
        /// </summary>
        /// <param name="propertyName">имя свойства</param>
        /// <param name="error">ошибка</param>
        public void AddError(string propertyName, IError error)
        {
            ICardValidationError cardError = FindByPropertyName(propertyName);
            if (cardError == null)
            {
                cardError = new RCardValidationError(propertyName);
                Add(cardError);
            } 
            
            cardError.Errors.Add(error);
        }

        /// <summary>
        /// Добавляет ошибки к существующему полю
        /// </summary>
        /// <param name="propertyName">имя свойства</param>
        /// <param name="errors">список ошибок</param>
        public void AddError(string propertyName, IErrorCollection errors)
        {
            ICardValidationError cardError = FindByPropertyName(propertyName);
            if (cardError == null)
            {
                cardError = new RCardValidationError(propertyName);
                Add(cardError);
            }

            cardError.Errors.AddRange(errors);
        }

        /// <summary>
        /// Добавляет ошибки
        /// </summary>
        /// <param name="errors">список ошибок</param>
        public void AddError(ICardValidationErrorCollection errors)
        {
            ICardValidationError cardError;
            foreach (ICardValidationError error in errors)
            {
                cardError = FindByPropertyName(error.PropertyName);
                if (cardError == null)
                {
                    cardError = new RCardValidationError(error.PropertyName);
                    Add(cardError);
                }

                cardError.Errors.AddRange(error.Errors);
            }
        }

        /// <summary>
        /// Добавляет ошибку к существующему полю
        /// </summary>
        /// <param name="error">ошибка</param>
        public void AddError(ICardValidationError error)
        {
            AddError(error.PropertyName, error.Errors);
        }

        /// <summary>
        /// Builds a new flat collection on every read, so adding to the result does not change this
        /// collection.
        /// </summary>
        public IErrorCollection AllErrors
        {
            get
            {
                RErrorCollection errors = new RErrorCollection();

                foreach (ICardValidationError error in this)
                {
                    errors.AddRange(error.Errors);
                }

                return errors;
            }
        }

        /// <summary>
        /// Формирует и добавляет ошибку к определенному свойству объекта
        /// </summary>
        /// <param name="parameters">среда передачи ошибки</param>
        /// <param name="propertyName">имя свойства</param>
        public RError SetError(string parameters, string propertyName)
        {
            RError error = new RError("TEXT", parameters);

            if (string.IsNullOrEmpty(propertyName) == false)
            {
                AddError(propertyName, error);
            }

            return error;
        }
    }
}
