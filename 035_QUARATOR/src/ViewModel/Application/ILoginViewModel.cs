/*
 * Login screen model: Server is read-only, while Login and Password can be set.
 */
using QUARATOR.ViewModel.Core;

namespace QUARATOR.ViewModel.Application
{
    public interface ILoginViewModel : IViewModel
    {
        string Server { get; }
        string Login { get; set; }
        string Password { get; set; }
    }
}
