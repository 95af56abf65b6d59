namespace QUARATOR.View.ReportGeneration
{
    /// <summary>
    /// Repor画面クラスを表します。
    /// </summary>
    public partial class Report2XMLWindow : Core.RContentControl
    {
        /// <summary>
        /// 新しいインスタンスを生成します。
        /// </summary>
        public Report2XMLWindow()
        {
            // InitializeComponent builds the empty Grid declared in the XAML; this window defines
            // no content of its own yet.
            InitializeComponent();
        }
    }
}
