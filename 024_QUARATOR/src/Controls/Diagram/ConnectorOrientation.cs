/*
 * Lists the sides a connector can face, plus None.
 */
using System.Windows.Controls;

namespace QUARATOR.Controls.Diagram
{
    public enum ConnectorOrientation
    {
        None,
        Left,
        Top,
        Right,
        Bottom,
    }
}
