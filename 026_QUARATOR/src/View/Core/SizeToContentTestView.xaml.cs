/*
 * Content control with no code-behind logic; InitializeComponent loads all of its content from
 * markup when it is constructed.
 */
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using QUARATOR.View.Core;

namespace QUARATOR.View.Core
{
    /// <summary>
    /// Interaction logic for RSizeToContentTest.xaml
    /// </summary>
    public partial class RSizeToContentTest : RContentControl
    {
        public RSizeToContentTest()
        {
            InitializeComponent();
        }
    }
}
