/*
 * A content control with no behaviour beyond loading its paired XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

using QUARATOR.View.Core;

namespace QUARATOR.ReportGeneration.ReportEditor.MainWindow
{
    /// <summary>
    /// Логика взаимодействия для TestTeportsWindow.xaml
    /// </summary>
    public partial class TestTeportsWindow : RContentControl
    {
        public TestTeportsWindow()
        {
            // Builds the elements declared in XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
