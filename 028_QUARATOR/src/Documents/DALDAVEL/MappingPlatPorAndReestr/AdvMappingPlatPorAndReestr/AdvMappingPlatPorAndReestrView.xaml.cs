namespace QUARATOR.Documents.DALDAVEL.MappingPlatPorAndReestr.AdvMappingPlatPorAndReestr
{
    public partial class AdvMappingPlatPorAndReestrView : QUARATOR.View.Core.RContentControl
    {
        public AdvMappingPlatPorAndReestrView()
        {
            // Named elements such as AddDoc stay null until this builds the XAML tree.
            InitializeComponent();
        }
    }
}
