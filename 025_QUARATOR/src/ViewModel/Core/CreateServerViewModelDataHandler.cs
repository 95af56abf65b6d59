namespace QUARATOR.ViewModel.Core
{
    /// <summary>
    /// Método privado que crear un <see cref="IViewModel"/> del servidor.
    /// </summary>
    /// <returns></returns>
    internal delegate IViewModel CreateViewModelHandler();
}
