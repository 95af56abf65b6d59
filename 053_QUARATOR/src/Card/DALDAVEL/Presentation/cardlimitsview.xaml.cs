/*
 * Code-behind for the card limits view, which CardLimitsActivity creates; its constructor only
 * loads the layout defined in XAML through InitializeComponent.
 */
using QUARATOR.View.Core;
using System.Windows.Controls;
using System.Windows;

namespace QUARATOR.Card.DALDAVEL.Presentation
{
    /// <summary>
    /// Interaction logic for CardLimitsView.xaml
    /// </summary>
    public partial class CardLimitsView : QUARATOR.View.Core.RContentControl
    {
        public CardLimitsView()
        {
            InitializeComponent();
        }

   
    }
}
