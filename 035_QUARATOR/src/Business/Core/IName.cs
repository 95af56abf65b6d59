using System.ComponentModel;

namespace QUARATOR.Business.Core
{
    /// <summary>
    /// Интерфейс, дающий возможность получить имя объекта
    /// </summary>
    public interface IName
    {
        /// <summary>
        /// Имя
        /// </summary>
        [Browsable(true)]
        string Name { get; }
    }
}
