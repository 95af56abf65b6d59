namespace QUARATOR.Business.Financial
{
    using System;
    using System.Collections.Generic;

    using Core;

    /// <summary>
    /// Assignment templates of one typical document, loaded by its IDTP key.
    /// </summary>
    public interface IAssignmentCollection : IList<IAssignmentTemplate>
    {
        #region Загрузка коллекции
        /// <summary>
        /// Загружает коллекцию шаблонов назначений из базы данных.
        /// </summary>
        /// <param name="p_nIDTP">
        /// Идентификатор типового документа. 
        /// См. ТАБЛИЦА TPDN.IDTP (идентификатор типового документа).
        /// </param>
        void Load(Decimal p_nIDTP);
        #endregion

        /// <summary>
        /// Returns the template with the given identifier. Callers should be prepared for no match.
        /// </summary>
        IAssignmentTemplate Find(Decimal p_nID);

        #region Интерпретация (Выполнение)
        /// <summary>
        /// Производит интерпретацию (подстановку?) значений.
        /// </summary>
        /// <param name="p_dtOper">
        /// Дата операции.   
        /// </param>
        /// <param name="p_hashAnalyticTokens">
        /// Хэш-карта подстановочных аналитических строк,
        /// где Key - идентификатор вхождения в шаблоне,
        /// Value - подстановочное значение на это вхождение в шаблоне.
        /// </param>
        /// <returns>
        /// Список сообщений с интерпретированными шаблонами.
        /// </returns>
        List<IAssignment> Interpret(DateTime p_dtOper,
            Dictionary<String, String> p_hashAnalyticTokens);
        #endregion
    }
}
