using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.TypeManager
{
    /// <summary>
    /// Категории типовых ограничений.
    /// </summary>
    public enum TypicalRestricitonCategory : int
    {
        /// <summary>
        /// <Нет>
        /// </summary>
        [DisplayString("<Нет>")]
        None = 0,
        /// <summary>
        /// Ограничения для документов ареста
        /// </summary>
        [DisplayString("Ограничения для документов ареста")]
        TypicalRestrictionForArrest = 1,
        /// <summary>
        /// Ограничения для доверенностей 
        /// </summary>
        [DisplayString("Ограничения для доверенностей")]
        TypicalRestrictionForTrust = 2,
        /// <summary>
        /// Ограничения для завещаний
        /// </summary>
        [DisplayString("Ограничения для завещаний")]
        TypicalRestrictionForTestament = 3,
        /// <summary>
        /// Ограничения для наследственного дела
        /// </summary>
        [DisplayString("Ограничения для наследственного дела")]
        TypicalRestrictionForProbateCase = 4,
        /// <summary>
        /// Ограничение для документа "Счет заморожен"
        /// </summary>
        [DisplayString("Ограничение для документа \"Счет заморожен\"")]
        TypicalRestrictionForFrozenAccountDocument = 5,
        /// <summary>
        /// Ограничение на счет договора РКО "Накопительный"
        /// </summary>
        [DisplayString("Ограничение на счет договора РКО \"Накопительный\"")]
        TypicalRestrictionForRCOAccumulative = 6,
        /// <summary>
        /// Ограничение на счет договора РКО "Приостановлен"
        /// </summary>
        [DisplayString("Ограничение на счет договора РКО \"Приостановлен\"")]
        TypicalRestrictionForRCOStop = 7,
        /// <summary>
        /// Ограничение на счет договора РКО "К расторжению"
        /// </summary>
        [DisplayString("Ограничение на счет договора РКО \"К расторжению\"")]
        TypicalRestrictionForRCOAnnulment = 8,
        /// <summary>
        /// Ограничение на счет договора РКО "Контроль"
        /// </summary>
        [DisplayString("Ограничение на счет договора РКО \"Контроль\"")]
        TypicalRestrictionForRCOChecking = 9,
        /// <summary>
        /// Ограничение на счет договора РКО "Произвольный"
        /// </summary>
        [DisplayString("Ограничение на счет договора РКО \"Произвольный\"")]
        TypicalRestrictionForRCOFree = 10,
        /// <summary>
        /// Ограничения для дела о банкротстве
        /// </summary>
        [DisplayString("Ограничения для дела о банкротстве")]
        TypicalRestrictionForBankruptcyCase = 11,
        /// <summary>
        /// Резервирование средств
        /// </summary>
        [DisplayString("Резервирование средств")]
        Deposit = -26501,
        /// <summary>
        /// Внутрибанковское ограничение по договору
        /// </summary>
        [DisplayString("Внутрибанковское ограничение по договору")]
        InternalLimitationOnTreaty = 12,
        /// <summary>
        /// Ограничения для документов взыскания
        /// </summary>
        [DisplayString("Ограничения для документов взыскания")]
        TypicalRestrictionForCollecting = 13,
        /// <summary>
        /// Ограничения по договору Гражданина
        /// </summary>
        [DisplayString("Ограничения по договору Гражданина")]
        TypicalRestrictionForCitizenryAgree = 14,

        // Severity categories that set a restriction's priority band; their database ids are not in the code
        Mustnot = 101,
        Locked = 102,
        Monitoring = 103,
        Warning = 104,
        Stop = 105,
        StopAndHold = 106,
        StopAndSign = 107,
        SpecialApproval = 108,

        // The account restriction document's categories (by time, by sum, by document type and time or sum, common) and the notarial
        // testament's protected contract operations; their database ids are not in the code
        Time = -26624,
        Sum = -26625,
        DocTypeTime = -26626,
        DocTypeSum = -26627,
        Common = -26628,
        ProtectedContractOperations = -26629
    }
}
