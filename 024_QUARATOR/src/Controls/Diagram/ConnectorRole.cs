/*
 * Lists whether a connector can start a connection, finish one, do both, or do neither.
 */
using System.Windows;
using System.Windows.Controls;

namespace QUARATOR.Controls.Diagram
{
    public enum ConnectorRole
    {
        None,
        CanStartConnection,
        CanFinishConnection,
        CanStartAndFinishConnection,
    }
}
