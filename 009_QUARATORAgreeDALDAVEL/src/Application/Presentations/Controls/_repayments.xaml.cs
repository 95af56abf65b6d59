using System.Windows.Controls;
using QUARATOR.Controls.Xaml;
using QUARATOR.Core.Extension;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Controls.Xaml;
using System.Windows;
using QUARATOR.Business.Agree;
using degCalc;

namespace QUARATOR.Agree.DALDAVEL.Application.Presentations.Controls
{
    /// <summary>
    /// Interaction logic for _repayments.xaml
    /// </summary>
    public partial class _repayments : RObservableContentControl
    {
    }
}
