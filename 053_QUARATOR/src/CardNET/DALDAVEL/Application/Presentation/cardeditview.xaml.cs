/*
 * Code-behind for the card edit view, which RCardEditActivity creates; its constructor only loads
 * the content defined in XAML.
 */
using System.Windows.Controls;
using QUARATOR.View.Core;

namespace QUARATOR.CardNET.DALDAVEL.Application.Presentation
{
    /// <summary>
    /// Interaction logic for CardEditView.xaml
    /// </summary>
    public partial class CardEditView : RContentControl
    {
        public CardEditView()
        {
            InitializeComponent();
        }
    }
}
