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
            // The window shows the report's name and the progress of building its XML.
            InitializeComponent();
        }
    }
}
