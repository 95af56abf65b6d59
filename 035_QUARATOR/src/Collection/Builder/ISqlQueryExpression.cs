using QUARATOR.Business.TypeManager.Report;

namespace QUARATOR.Collection.Builder
{
    /// <summary>
    /// Выражение запроса
    /// </summary>
    public interface ISqlQueryExpression : ITokenExpression, IStringExpression, IExpression
    {
        /// <summary>
        /// Номер базового/карточного типа.
        /// </summary>
        /// <remarks>Базовый или типовой тип, с которым идет работа.</remarks>
        long BaseTypeID { get; }
        /// <summary>
        /// Имя выражения на just-SQL, являющегося идентификатором объекта.
        /// </summary>
        string ObjectIDColumnName { get; }
        /// <summary>
        /// Имя выражения на just-SQL, являющегося наименованием объекта.
        /// </summary>
        string ObjectNameColumnName { get; }
        /// <summary>
        /// Имя выражения на just-SQL, являющегося типом объект.
        /// </summary>
        string TypeIDColumnName { get; }
        /// <summary>
        /// Коллекция рантайм-параметров запроса.
        /// </summary>
        IParameterMetaDataCollection Parameters { get; }
    }
}
