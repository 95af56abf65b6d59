/*
 * WPF view derived from RContentControl whose code only loads the markup of its paired XAML file.
 */
using QUARATOR.View.Core;

namespace QUARATOR.Documents.DALDAVEL.TrustAgree.Presentation
{
    /// <summary>
    /// TypicalTrustAgreeAuthorityView.xaml 的交互逻辑
    /// </summary>
    public partial class TypicalTrustAgreeAuthorityView : RContentControl
    {

        /// <summary>
        /// TypicalTrustAgreeAuthorityView 构造函数
        /// </summary>
        public TypicalTrustAgreeAuthorityView()
        {
            // Without this call the control shows none of its XAML content.
            InitializeComponent();
        }
    }
}
