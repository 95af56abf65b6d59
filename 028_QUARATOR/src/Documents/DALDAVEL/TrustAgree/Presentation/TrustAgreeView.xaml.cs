using System.Windows;

using QUARATOR.View.Core;

namespace QUARATOR.Documents.DALDAVEL.TrustAgree.Presentation
{
    /// <summary>
    /// TrustAgreeView.xaml 的交互逻辑
    /// </summary>
    public partial class TrustAgreeView : RContentControl
    {
        /// <summary>
        /// TrustAgreeView 构造函数
        /// </summary>
        public TrustAgreeView()
        {
            // InitializeComponent must run first so that txtDTST, txtDTEX and txtDEND exist;
            // before it returns, all three fields are null.
            InitializeComponent();
        }

    }
}
