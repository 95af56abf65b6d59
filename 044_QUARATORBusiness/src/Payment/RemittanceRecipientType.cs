namespace QUARATOR.Business.Payment
{
    using QUARATOR.Common;
    using QUARATOR.ViewModel.Core;

    /// <summary>
    /// These values are marked as fixed; keep 1 to 3 as they are.
    /// </summary>
    public enum RemittanceRecipientType
    {
        #region Для конькатенации не трогать

        /// <summary>
        /// ФЛ (собственной персоны).
        /// </summary>
        [DisplayString("Физическое лицо")]
        NaturalPerson = 1,

        /// <summary>
        /// ЮЛ.
        /// </summary>
        [DisplayString("Юридическое лицо")]
        LegalPerson = 2,

        /// <summary>
        /// Бюджет.
        /// </summary>
        [DisplayString("Платеж в бюджет")]
        Budget = 3

        #endregion Для конькатенации не трогать
        ,
        // An individual entrepreneur, whom the remittance screens give the legal-entity INN mask; a
        // placeholder for the database's key
        [NoDisplay]
        LegalIndividual = -22900
    }
}
