namespace QUARATOR.Business.Payment
{
    using System.Collections.Generic;
    using QUARATOR.Business.Client;

    /// <summary>
    /// Интерфейс для специальных балансовых переводов.
    /// </summary>
    public interface ISpecialOnlineRemittanceParameters
    {
        #region Описание структуры ФИО плательщика/получателя

        /// <summary>
        /// Возвращает список типов структур ФИО плательщика/получателя.
        /// </summary>
        List<string> RecipientFIOTypes { get; }

        /// <summary>
        /// Возвращает или задает тип структуры ФИО плательщика/получателя.
        /// </summary>
        string RecipientFIOType { get; set; }

        /// <summary>
        /// Возвращает описание структуры ФИО плательщика/получателя.
        /// </summary>
        /// <param name="descriptionType">Тип структуры ФИО плательщика/получателя.</param>
        /// <returns>Описание структуры ФИО плательщика/получателя.</returns>
        RClientFIOFieldDescription GetRecipientFIODescription(string descriptionType);

        #endregion Описание структуры ФИО плательщика/получателя

        #region Признак нерезидента

        /// <summary>
        /// Возвращает, что у данного перевода указывается тип удостоверяющего личность документа плательщика - нерезидента.
        /// </summary>
        bool UsePayerNonResidentDocumentType { get; }

        /// <summary>
        /// Тип удостоверяющего личность документа плательщика - нерезидента.
        /// </summary>
        decimal? PayerNonResidentDocumentTypeID { get; set; }

        #endregion Признак нерезидента
    }
}
