using System.ComponentModel;
using QUARATOR.Business.Core;

namespace QUARATOR.Core
{
    /// <summary>
    /// Интерфейс карритуемой связки "значение - имя"
    /// </summary>
    public interface INamedValue: IName, INotifyPropertyChanged
    {
        /// <summary>
        /// Значение
        /// </summary>
        object Value { get; set; }
    }
}
