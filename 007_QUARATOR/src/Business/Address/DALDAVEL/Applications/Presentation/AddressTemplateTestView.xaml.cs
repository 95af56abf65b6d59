/*
 * Code-behind that loads its XAML and then fixes the control's width at 900 device-independent
 * units.
 */
namespace QUARATOR.Business.Address.DALDAVEL.Applications.Presentation
{
    using QUARATOR.View.Core;

    public partial class AddressTemplateTestView : RContentControl
    {
        public AddressTemplateTestView()
        {
            this.InitializeComponent();
            Width = 900;
        }
    }
}
