namespace QUARATOR.Common
{
    /// <summary>
    /// Исключение, возникающее при неверных параметрах
    /// </summary>
    public class RParameterException : RGeneralException
    {
        /// <summary>
        /// Always carries the code ERROR_PARAMS, with the message passed in.
        /// </summary>
        public RParameterException(string message)
            : base("ERROR_PARAMS", message)
        {
        }
    }
}
