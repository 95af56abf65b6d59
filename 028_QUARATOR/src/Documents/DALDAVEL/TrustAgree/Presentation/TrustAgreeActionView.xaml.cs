/*
 * Code-behind for a WPF view derived from RContentControl, holding no logic beyond loading its
 * paired XAML.
 */
using System.Windows;

using QUARATOR.Controls.Xaml;
using QUARATOR.View.Core;

namespace QUARATOR.Documents.DALDAVEL.TrustAgree.Presentation
{
    /// <summary>
    /// TrustAgreeActionView.xaml 的交互逻辑
    /// </summary>
    public partial class TrustAgreeActionView : RContentControl
    {
        /// <summary>
        /// TrustAgreeActionView 构造函数
        /// </summary>
        public TrustAgreeActionView()
        {
            // Builds the XAML-defined content; named elements exist only after this runs.
            InitializeComponent();
        }
    }
}
