/*
 * A content control view whose content is declared in XAML markup and loaded when it is
 * constructed.
 */
namespace QUARATOR.ReportGeneration.Mapping
{
	/// <summary>
	/// REditMappingView.xaml の相互作用ロジック
	/// </summary>
	public partial class REditMappingView : View.Core.RContentControl
	{
        public REditMappingView()
        {
			// Builds the markup-declared content; its named elements exist only after this call.
			this.InitializeComponent();
        }
    }
}
