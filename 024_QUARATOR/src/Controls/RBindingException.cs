using System.Windows.Data;

using QUARATOR.Common;

namespace QUARATOR.Controls
{
    /// <summary>
    /// Абстрактный класс для генерации исключительных ситуаций при типобезопасном связывании
    /// Когда выбрасывается это исключение в формах
    /// Скорее всего, это ошибка в программе
    /// </summary>
    public abstract class RBindingException : RGeneralException
    {
        /// <summary>
        /// конструктор
        /// </summary>
        /// <param name="mess">сообщение об ошибке</param>
        public RBindingException(string mess) : base(mess) { }
    }
    /// <summary>
    /// исключительная ситуация генерируемая при ошибке в пути BindingPath
    /// Ошибка компилируемой формы
    /// </summary>
    public class RBindingPathErrorException : RBindingException
    {
        /// <summary>
        /// конструктор
        /// </summary>
        /// <param name="expr">Выражение для связывания</param>
        public RBindingPathErrorException(BindingExpression expr)
            : base(string.Format("Свойство {0} в объекте {1} не найдено", expr.ParentBinding.Path.Path, expr.DataItem))
        {
        }
    }

}
