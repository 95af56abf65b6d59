using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Financial.TypicalOperationDocument.Centura2CSharp
{
    /// <summary>
    /// Способ отбора клиента
    /// </summary>
    public enum RClientSearchMethod
    {
        /// <summary>
        /// Нет
        /// </summary>
        [DisplayString("<Нет>")]
        None = 0,

        /// <summary>
        /// По основному объекту
        /// </summary>
        [DisplayString("Основной объект")]
        PrimaryObject = 1,

        /// <summary>
        /// По дополнительному объекту
        /// </summary>
        [DisplayString("Дополнительный объект")]
        SecondaryObject = 2,
    }
}
