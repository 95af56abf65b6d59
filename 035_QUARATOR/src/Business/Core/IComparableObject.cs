namespace QUARATOR.Business.Core 
{
    /// <summary>
    /// Интерфейс для сравнения объектов
    /// </summary>
    public interface IComparableObject 
    {
        /// <summary>
        /// Сравнить
        /// </summary>
        /// <param name="compareObject">Объекст для сравнения</param>
        /// <returns>Результат сравнения</returns>
        ICompareResult Compare(IComparableObject compareObject, bool full);
        /// <summary>
        /// Overload without the full flag, for callers that do not pick the depth of comparison.
        /// </summary>
        ICompareResult Compare(IComparableObject compareObject);
       /// <summary>
       /// SimpleEquals compares against any object, not only IComparableObject, and returns a plain
       /// bool instead of an ICompareResult with differences.
       /// </summary>
       bool SimpleEquals(object obj);
    }

    /// <summary>
    /// Результат сравнения
    /// </summary>
    public interface ICompareResult
    {

        /// <summary>
        /// Результат
        /// </summary>
        bool AreEqual { get; }

        /// <summary>
        /// Только с сохранением идентификации
        /// </summary>
        bool Preserved { get; }

        /// <summary>
        /// Описание различий
        /// </summary>
        string Differense { get; }
    }
}
