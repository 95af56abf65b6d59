namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Режим работы с сертификатом; значение приходит параметром активности. Нулевое значение -
    /// просмотр без сохранения.
    /// </summary>
    public enum CertificateWorkMode
    {
        New = 1,
        Edit = 2,
        Delete = 3,
        Actualize = 4
    }
}
