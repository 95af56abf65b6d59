namespace QUARATOR.Core
{
    /// <summary>
    /// Класс, который представляет данные в любом требуемом виде.
    /// </summary>
    public interface IDataWrapper
    {
        /// <summary>
        /// Kind of value that is held. The Is... flags below describe that same value.
        /// </summary>
        TypeOfParameter DataType { get;}
        bool IsNull { get; }
        bool IsArray { get; }
        bool IsDate { get; }
        bool IsString { get; }
        bool IsObject { get; }
        bool IsNumber { get; }
        bool IsBoolean { get; }

        /// <summary>
        /// Replaces the value that is held.
        /// </summary>
        void Assign(object val);

        object GetValue();

        /// <summary>
        /// Gives back the value as text.
        /// </summary>
        string Serialize();
    }
}
