/*
 * WPF code-behind for a view derived from RContentControl, whose XAML markup is loaded by the
 * constructor.
 */
using System.Windows.Controls;
using QUARATOR.View.Core;

namespace QUARATOR.Activity.Core.LongProcedure
{
    /// <summary>
    /// 长时间过程视图
    /// </summary>
    public partial class LongProcedureDefaultView : RContentControl
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public LongProcedureDefaultView()
        {
            // Builds the elements declared in the paired XAML; skipping it leaves the view empty.
            InitializeComponent();
        }
    }
}
