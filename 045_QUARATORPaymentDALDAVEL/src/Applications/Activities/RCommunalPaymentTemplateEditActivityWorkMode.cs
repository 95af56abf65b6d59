namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Режим работы редактора шаблона коммунального платежа, as the step's work mode gives it.
    /// </summary>
    public enum RCommunalPaymentTemplateEditActivityWorkMode
    {
        NewObject,
        EditWithFixNewActionDate,
        CreateNewAsCopy,
        ViewObject,
        DeleteObject
    }
}
