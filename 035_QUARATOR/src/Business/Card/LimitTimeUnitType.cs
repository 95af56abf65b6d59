using QUARATOR.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Card
{
    /// <summary>
    /// Week, Month and Year follow Day implicitly, giving 2, 3 and 4.
    /// </summary>
    public enum LimitTimeUnitType
    {
        [DisplayString("Не контролировать")]
        DoNotValidate = 0,
        [DisplayString("День")]
        Day = 1,
        [DisplayString("Неделя")]
        Week,
        [DisplayString("Месяц")]
        Month,
        [DisplayString("Год")]
        Year,
        /// <summary>
        /// Half a month (placeholder: the stored code is not in the code)
        /// </summary>
        LimitPeriodHalfMonth = -24001
    }
}
