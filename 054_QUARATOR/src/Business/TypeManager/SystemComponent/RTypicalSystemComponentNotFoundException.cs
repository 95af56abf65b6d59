using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager.SystemComponent
{
    /// <summary>
    /// Исключение, возникающее, когда типовой компонент ИС не найден
    /// </summary>
    public class RTypicalSystemComponentNotFoundException : RGeneralException
    {
        /// <summary>
        /// The message is built from code TP079 with the missing component's ID as its argument.
        /// </summary>
        public RTypicalSystemComponentNotFoundException(decimal componentID)
            : base("TP079", componentID.ToString())
        {
        }
    }
}
