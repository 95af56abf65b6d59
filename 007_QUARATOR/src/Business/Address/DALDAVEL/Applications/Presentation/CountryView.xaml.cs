using QUARATOR.View.Core;

namespace QUARATOR.Business.Address.DALDAVEL.Applications.Presentation
{
    /// <summary>
    /// View of a country: its code, name, full name and currency
    /// </summary>
    public partial class CountryView : RContentControl
    {
        public CountryView()
        {
            InitializeComponent();
        }
    }
}
