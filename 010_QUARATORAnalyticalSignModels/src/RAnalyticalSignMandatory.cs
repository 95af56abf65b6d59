using QUARATOR.Common;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.AnalyticalSign.Models
{
    /// <summary>
    /// Режим проверки аналитического признака в у/в
    /// </summary>
    public enum RAnalyticalSignMandatory
    {       
        /// <summary>
        /// Не обязательный
        /// </summary>
        [DisplayString("Не обязательный")]
        Optional = 0,

        /// <summary>
        /// Обязательный
        /// </summary>
        [DisplayString("Обязательный")]
        Mandatory = 1,

        /// <summary>
        /// Расчетный
        /// </summary>
        [DisplayString("Расчетный")]
        Calculate = 2
    }
}
