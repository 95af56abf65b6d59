using System.Windows;
using System.Windows.Controls;

namespace QUARATOR.Controls.Diagram
{
    /// <summary>
    /// Which dimensions of a designer item the user is allowed to resize.
    /// </summary>
    public enum DesignerItemResizeMode
    {
        /// <summary>
        /// Не подлежит изменению
        /// </summary>
        None,
        /// <summary>
        /// Высота и ширина будут изменяться
        /// </summary>
        WidthAndHeight,
        /// <summary>
        /// Изменяется только ширина
        /// </summary>
        WidthOnly,
        /// <summary>
        /// Изменяется только высота
        /// </summary>
        HeightOnly
    }
}
