namespace QUARATOR.ExternalSystem.DALDAVEL.Presentation
{
    using QUARATOR.View.Core;

    /// <summary>
    /// View of an exchange file type's settings: the reset of the file numbering, the encoding, the error level of an
    /// unhandled message and the file name templates
    /// </summary>
    public partial class ExchangeFileTypeSettingView : RContentControl
    {
        public ExchangeFileTypeSettingView()
        {
            InitializeComponent();
        }
    }
}
