namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Mode of work with a certificate; the value comes in an activity parameter. Zero means
    /// viewing without saving.
    /// </summary>
    public enum CertificateWorkMode
    {
        New = 1,
        Edit = 2,
        Delete = 3,
        Actualize = 4
    }
}
