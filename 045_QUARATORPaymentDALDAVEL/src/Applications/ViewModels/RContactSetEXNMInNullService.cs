/*
 * Describes an executable service procedure, with AutoAddErrorParam enabled, that sets the EXNM
 * field to NULL for the remittance given by its CNR. The CNR is sent as the single input parameter
 * p_nCNR, up to 128 characters long.
 */
using System.Data;

using QUARATOR.Common;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Класс сервиса, сбрасывающего в NULL поле EXNM
    /// </summary>
    [RServiceName("CONTACTNG_ONLINE.SetEXNMInNull", AutoAddErrorParam = true)]
    internal class RContactSetEXNMInNullService : RExecServiceAdapter
    {
        #region Поля
        string m_CNR;
        #endregion // Поля

        #region Свойства
        /// <summary>
        /// Номер перевода (КНП)
        /// </summary>
        [RServiceProperty("p_nCNR", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Varchar2, Size = 128)]
        public string CNR
        {
            get 
            {
                return m_CNR; 
            }
            set
            {
                m_CNR = value;
            }
        }
        #endregion //Свойства
    }
}
