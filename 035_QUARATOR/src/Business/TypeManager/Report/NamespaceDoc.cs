namespace QUARATOR.Business.TypeManager.Report
{
    /// <summary>
    /// Пространство имен описания грида таблиц данных.
    /// </summary>
    class NamespaceDoc
    {
    }
}
