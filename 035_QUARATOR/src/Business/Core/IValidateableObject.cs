using QUARATOR.Core;
using System.ComponentModel;

namespace QUARATOR.Business.Core
{
    /// <summary>
    /// Интерфейс для валидации объекта
    /// </summary>
    public interface IValidateableObject : ICustomTypeDescriptor, IDataErrorInfo 
    {
        /// <summary>
        /// Валидация на уровне объекта, т.е. без обращения к бд
        /// </summary>
        IErrorCollection Validate();
        /// <summary>
        /// Валидация на уровне бизнес логики
        /// </summary>
        /// <param name="provider">провайдер</param>
        IErrorCollection Validate(QUARATOR.Common.IRSaveProvider provider);
    }
}
