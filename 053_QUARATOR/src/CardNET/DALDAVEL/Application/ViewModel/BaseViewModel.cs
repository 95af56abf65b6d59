using QUARATOR.Core;

namespace QUARATOR.CardNET.DALDAVEL.Application.ViewModel
{
    /// <summary>
    /// Base of the card view models: property change notification
    /// </summary>
    public abstract class BaseViewModel : ObservableObject
    {
    }
}
