/*
 * Code-behind for a view defined in XAML on top of RContentControl, whose only logic is building
 * its markup when constructed.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.View.Core;
using QUARATOR.Core;
using QUARATOR.TypeManager.DALDAVEL;
using QUARATOR.Address.Core;
using QUARATOR.XamlControls;
using QUARATOR.Controls;
namespace QUARATOR.Legal.Presentation
{
    /// <summary>
    /// Логика взаимодействия для LegalView.xaml
    /// </summary>
    public partial class LegalView : RContentControl 
    {
        public LegalView()
        {
            // Builds the element tree from the XAML; fields generated for x:Name elements stay
            // null until this call.
            InitializeComponent();
        }
    }
}
