using QUARATOR.Core;

namespace QUARATOR.Financial.DALDAVEL.Applications.Converters
{
    /// <summary>
    /// Type of the place where treasures are stored: the object type of the user or of the workstation
    /// that holds them (a treasure turnover keeps the type of its storing place object).
    /// </summary>
    public enum RTreasuresStoringPlaceType
    {
        /// <summary>
        /// Пользователь
        /// </summary>
        User = (int)RObjectStandardTypes.Employee,

        /// <summary>
        /// Рабочее место
        /// </summary>
        WorkPlace = (int)RObjectStandardTypes.Workstation
    }
}
