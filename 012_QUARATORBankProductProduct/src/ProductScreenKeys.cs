namespace QUARATOR.BankProduct.Product
{
    // Keys of standard collection items, roles and operations that the product screens compare
    // with. The code does not give their database keys: each member holds a placeholder.

    /// <summary>
    /// Методы расчета графика процентов (элементы справочника)
    /// </summary>
    public enum RDailySheduleMethods
    {
        Arbitrary = -21510,
        FixedInterestPeriodAndMaximumPeriodOfRepayment = -21511,
        FixedInterestPeriodAndPeriodOfRepayment = -21512
    }

    /// <summary>
    /// Типы графика погашения ссуды (элементы справочника)
    /// </summary>
    public enum RLoanRepaymentSchedule
    {
        Annuity = -21515,
        ByGraphicDebt = -21516
    }

    /// <summary>
    /// Порядок заполнения очереди погашения процентов
    /// </summary>
    public enum RFillingQueueRepaymentInterestType
    {
        ExplicitlySpecifiedType = -21520
    }

    /// <summary>
    /// Возможность страхования
    /// </summary>
    public enum RPossibilityTypesOfEnsuring
    {
        PossibleWithoutRestrictions = -21525
    }

    /// <summary>
    /// Роли типовых операций
    /// </summary>
    public enum RRoleTypicalOperationTypes : long
    {
        ProductSelection = -21530
    }

    /// <summary>
    /// Категории условий
    /// </summary>
    public enum RConditionsCategoryType : long
    {
        BankProductCondition = -21535
    }

    /// <summary>
    /// Типы ролей (владелец договора по продукту)
    /// </summary>
    public enum RRoleTypes : long
    {
        BankProductLegalPersonOwnership = -21540,
        BankProductFysicalPersonOwnership = -21541
    }
}
