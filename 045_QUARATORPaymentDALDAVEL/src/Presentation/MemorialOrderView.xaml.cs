/*
 * Partial code-behind of a WPF form based on RContentControl; its one constructor only loads the
 * markup, and this part adds no handlers or state.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.View.Core;
using QUARATOR.Payment.DALDAVEL;
using QUARATOR.Core.Communication;
using QUARATOR.Core.DataModel;
using QUARATOR.Core.Localization;
using QUARATOR.Client.DALDAVEL.Presentation;
using QUARATOR.Customer.DALDAVEL.Presentation;
using QUARATOR.CardIndex.DALDAVEL.Presentation;
using QUARATOR.Core.DataAccess;
using QUARATOR.Core.PresAccess;
using QUARATOR.Core.SubprocessController;

using QUARATOR.Core.Business;
using QUARATOR.Core.Security;
using QUARATOR.Payment.DALDAVEL.BLL;
using QUARATOR.View.Query;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// MemorialOrderView.xaml 的交互逻辑
    /// </summary>
    public partial class MemorialOrderView : RContentControl
    {
        public MemorialOrderView()
        {
            // Builds the element tree declared in the markup; without this call the control shows
            // nothing.
            InitializeComponent();
        }

    }
}
