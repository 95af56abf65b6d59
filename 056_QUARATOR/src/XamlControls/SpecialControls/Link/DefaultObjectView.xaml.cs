/*
 * A user control whose code only loads its markup in the constructor.
 */
using System.Windows.Controls;

namespace QUARATOR.XamlControls.SpecialControls.Link
{
    /// <summary>
    /// Логика взаимодействия для DefaultObjectView.xaml
    /// </summary>
    public partial class DefaultObjectView : UserControl
    {
        public DefaultObjectView()
        {
            InitializeComponent();
        }
    }
}
