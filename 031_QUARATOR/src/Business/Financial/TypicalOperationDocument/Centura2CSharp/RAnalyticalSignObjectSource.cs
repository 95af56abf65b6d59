using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Financial.TypicalOperationDocument.Centura2CSharp
{
    /// <summary>
    /// ИСТОЧНИК ДАННЫХ ДЛЯ АНАЛИТИЧЕСКОГО ПРИЗНАКА
    /// </summary>
    public enum RAnalyticalSignObjectSource
    {
        /// <summary>
        /// Основной объект
        /// </summary>
        [DisplayString("Основной объект")]
        PrimaryObject = 0,

        /// <summary>
        /// Дополнительной объект
        /// </summary>
        [DisplayString("Дополнительной объект")]
        SecondaryObject = 1,
    }
}
