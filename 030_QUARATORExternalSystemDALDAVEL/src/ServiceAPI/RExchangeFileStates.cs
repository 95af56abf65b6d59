namespace QUARATOR.ExternalSystem.DALDAVEL.ServiceAPI.RExchangeFileService
{
    /// <summary>
    /// Состояние обработки принятого файла обмена; нулевое значение - файл ещё не обработан.
    /// </summary>
    public enum RExchangeFileStates
    {
        Processed = 1,
        Error = 2
    }
}
