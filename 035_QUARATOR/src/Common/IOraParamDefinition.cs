using System.Data;

namespace QUARATOR.Common
{
    /// <summary>
    /// Описание аргумента хранимой процедуры
    /// </summary>
    public interface IOraParamDefinition
    {
        /// <summary>
        /// Имя параметра
        /// </summary>
        string Name { get; }
        /// <summary>
        /// Тип параметра
        /// </summary>
        DbParameterType OraType { get; }
        /// <summary>
        /// Размер параметра
        /// </summary>
        int Size { get; }
        /// <summary>
        /// Направление передачи параметра
        /// </summary>
        ParameterDirection Direct { get; }
    }
}
