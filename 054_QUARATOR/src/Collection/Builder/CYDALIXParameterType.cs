namespace QUARATOR.Collection.Builder
{
    using System;
    using QUARATOR.Business.Core;
    using QUARATOR.Business.Core.DataAccess;
    using QUARATOR.ViewModel.Core.Model;

    /// <summary>
    /// Тип данных параметра запроса
    /// </summary>
    public enum CYDALIXParameterType
    {
       /// <summary>
       /// Число
       /// </summary>
        Number,

        /// <summary>
        /// Дата
        /// </summary>
        Date,

        /// <summary>
        /// Строка
        /// </summary>
        String,

        /// <summary>
        /// Bool
        /// </summary>
        Bool,

        /// <summary>
        /// Табличное значение (список участников отчета, список доменов и т.д.)
        /// </summary>
        Report,
    }

}
