using QUARATOR.View.Core;

namespace QUARATOR.CardFile.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the loading of the BIN table: the file, its format, mode, options and the protocol path
    /// </summary>
    public partial class RegBINLoadDataWindow : RContentControl
    {
        public RegBINLoadDataWindow()
        {
            InitializeComponent();
        }
    }
}
