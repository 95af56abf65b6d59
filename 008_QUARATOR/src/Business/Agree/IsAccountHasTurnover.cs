/*
 * Runs AC.CHECK_ACC_FOR_TURNOVERS for one account code, which goes in as ACNC. The numeric return
 * value REZ is exposed as the boolean Value, which should be read after the service has executed.
 */
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Business.Agree
{
    /// <summary>
    /// Проверяет, был ли по счёту обороты.
    /// </summary>
    [RServiceName("AC.CHECK_ACC_FOR_TURNOVERS", AutoAddErrorParam = false)]
    internal class IsAccountHasTurnover : RExecServiceAdapter
    {
        #region Поля и свойства

        [RServiceProperty("ACNC", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Numeric)]
        private decimal ACNC { get; set; }

        [RServiceProperty("REZ", Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Numeric)]
        private decimal REZ { get; set; }

        // Результат
        [RNonServiceProperty]
        public bool Value
        {
            get
            {
                // Only exactly 1 gives true; 0, 2 or any other value gives false, and so does the
                // unset default of 0.
                return REZ == 1;
            }
        }
        #endregion

        #region Методы
        public IsAccountHasTurnover(decimal acnc)
        {
            ACNC = acnc;
        }
        #endregion
    }
}
