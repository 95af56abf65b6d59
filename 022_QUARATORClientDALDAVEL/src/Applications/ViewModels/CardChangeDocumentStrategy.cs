namespace QUARATOR.Client.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Где обрабатывается замена документа клиента в его картах: в самой карточке клиента
    /// (Internal) или в вызвавшей её деятельности (External).
    /// </summary>
    public enum CardChangeDocumentStrategy
    {
        Internal,
        External
    }
}
