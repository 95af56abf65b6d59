/*
 * Content control that loads its markup-defined content when constructed and exposes the text
 * editor prox through a read-only property.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.View.Core;
using QUARATOR.Controls.Xaml;

namespace QUARATOR.CoreActivities.Protocol
{
    /// <summary>
    /// Interaction logic for ViewLogWindow.xaml
    /// </summary>
    public partial class ViewLogWindow : QUARATOR.View.Core.RContentControl
    {
        /// <summary>
        /// Callers can use the editor but cannot replace it.
        /// </summary>
        public RTextEditor ProtTextBox
        {
            get { return prox; }
        }

        public ViewLogWindow()
        {
            InitializeComponent();
        }
    }
}
