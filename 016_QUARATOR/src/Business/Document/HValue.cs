namespace QUARATOR.Business.Document
{
    /// <summary>
    /// The value of a nullable key as the documents compare and load it: 0 when it has none.
    /// </summary>
    internal static class HValue
    {
        public static decimal GetValue(decimal? value)
        {
            return value ?? 0m;
        }
    }
}
