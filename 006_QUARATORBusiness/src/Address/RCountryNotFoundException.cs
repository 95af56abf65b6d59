using QUARATOR.Common;


namespace QUARATOR.Business.Address
{
    /// <summary>
    /// Исключение, выбрасываемое при невозможности найти страну с определенным ID
    /// </summary>
    public class RCountryNotFoundException : RGeneralException
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="p_nCNTR">Код страны</param>
        public RCountryNotFoundException(decimal p_nCNTR) : 
            base("SM001", p_nCNTR.ToString())
        {
        }
    }
}
