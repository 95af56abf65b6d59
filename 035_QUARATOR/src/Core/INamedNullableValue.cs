namespace QUARATOR.Core
{
    /// <summary>
    /// Интерфейс, представлящий параметры с поддержкой Nullable чтобы поддерживать
    /// legacy-код
    /// </summary>
    public interface INamedNullableValue
    {
        /// <summary>
        /// IsNull and IsChanged describe Value, which is held in an IDataWrapper.
        /// </summary>
        string Name { get; }
        bool IsNull { get; }
        bool IsChanged { get; }
        IDataWrapper Value { get; set; }
    };
}
