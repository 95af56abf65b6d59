/*
 * Splash screen model whose only added member is a settable message text.
 */
using QUARATOR.ViewModel.Core;

namespace QUARATOR.ViewModel.Application
{
    public interface ISplashViewModel : IViewModel
    {
        string Message { get; set; }
    }
}
