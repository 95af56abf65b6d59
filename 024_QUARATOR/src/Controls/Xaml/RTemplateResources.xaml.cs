using System.Windows;

namespace QUARATOR.Controls.Xaml
{
    /// <summary>
    /// The templates of the menu and toolbar items (RTemplateResources.xaml).
    /// </summary>
    public partial class RTemplateResources : ResourceDictionary
    {
        public RTemplateResources()
        {
            InitializeComponent();
        }
    }
}
