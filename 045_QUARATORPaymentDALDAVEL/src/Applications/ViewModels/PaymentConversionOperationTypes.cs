namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Направление конверсии валюты юридического лица.
    /// </summary>
    public enum PaymentConversionOperationTypes
    {
        None,
        ConvertionNativeToForeign,
        ConvertionForeignToNative
    }
}
