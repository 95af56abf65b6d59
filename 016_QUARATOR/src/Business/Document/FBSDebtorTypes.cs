using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Document
{
    /// <summary>
    /// Типы должников.
    /// </summary>
    public enum RFBSDebtorTypes
    {
        /// <summary>
        /// Members have implicit values 0, 1 and 2, so the order fixes what is stored; None is 0.
        /// </summary>
        [DisplayString("<Не известный>")]
        None,
        [DisplayString("1 - юридическое лицо")]
        Legal,
        [DisplayString("2 - физическое лицо")]
        Person,
        // The subject types of the request for the legal persons' system and for the Bank of Russia; their codes are not given in the code
        Для_системы_ЮЛ = -26634,
        Для_Банка_России = -26635
    }

    /// <summary>
    /// Типы запросов деложникам.
    /// </summary>
    public enum RAvailableFBSQueryTypes
    {
        /// <summary>
        /// Implicit values: None 0, then the two query kinds as 1 and 2; adding members in between
        /// would shift them.
        /// </summary>
        [DisplayString("<Нет значения>")]
        None,
        [DisplayString("O_IP_REQ_BANK - Запрос о наличии счетов")]
        O_IP_REQ_BANK,
        [DisplayString("O_IP_REQ_ARCHIVAL_ACCOUNT - Запрос о оборотах по счетам")]
        O_IP_REQ_ARCHIVAL_ACCOUNT,
        // The special request about a special broker or leasing company, and the request for a period; their codes are not given in the code
        SpecialQuerySpecialBrokerOrLizingCompany = -26632,
        Period = -26633,
    }
}
