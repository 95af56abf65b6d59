using System.Windows;

namespace QUARATOR.Controls.Xaml
{
    /// <summary>
    /// Controls whether an item is shown; ShowByRequest depends on the drag data carrying filter
    /// data.
    /// </summary>
    public enum FilterStates
    {
        /// <summary>
        /// Признак показывать 
        /// </summary>
        Show,

        /// <summary>
        /// Признак не показывать
        /// </summary>
        DontShow,

        /// <summary>
        /// Признак показывать по требованию, т.е. если солдержит DragData.DragFilterData
        /// </summary>
        ShowByRequest,
    }
}
