using System.Collections;

namespace QUARATOR.Core
{
    /// <summary>
    /// Модель дерева, описывающая правила подбора дочерних элементов. 
    /// Принимает непосредственно объекты из коллекции.
    /// </summary>
    public interface ITreeModel
    {
        /// <summary>
        /// Получение дочерних элементов. 
        /// </summary>
        /// <param name="parent">Родительский элемент</param>
        /// <returns></returns>
        IEnumerable GetChildren(object parent);
        /// <summary>
        /// Определяет наличие дочерних элементов.
        /// </summary>
        /// <param name="parent">Родительский элемент</param>
        /// <returns></returns>
        bool HasChildren(object parent);
    }
}
