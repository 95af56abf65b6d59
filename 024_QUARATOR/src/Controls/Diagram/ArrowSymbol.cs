/*
 * Lists the end symbols an arrow can have: none, arrow or diamond.
 */
using System.Windows;
using System.Windows.Controls;

namespace QUARATOR.Controls.Diagram
{
    enum ArrowSymbol
    {
        None,
        Arrow,
        Diamond,
    }
}
