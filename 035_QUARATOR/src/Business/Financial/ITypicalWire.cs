namespace QUARATOR.Business.Financial
{
    using System;

    using QUARATOR.ViewModel.Core;

    /// <summary>
    /// Rules for building a posting from a typical operation: sum sign condition, operation date
    /// source and assignment sources.
    /// </summary>
    public interface ITypicalWire : QUARATOR.Business.Core.IBaseObject, QUARATOR.Business.Core.IComparableObject, ICloneable, System.ComponentModel.INotifyPropertyChanged, QUARATOR.Business.Core.IValidateableObject, System.ComponentModel.ICustomTypeDescriptor, System.ComponentModel.IDataErrorInfo, QUARATOR.Business.Core.IXmlSerialaze
    {
        #region Свойства
        /// <summary>
        /// Sum sign for which this wire applies.
        /// </summary>
        AppropriateSummSignCondition AppropriateSummSignCondition { get; }


        /// <summary>
        /// Source of the posting operation date.
        /// </summary>
        OperDateEvaluationMethod OperDateEvaluationMethod { get; }

        /// <summary>
        /// Days added to the date picked by OperDateEvaluationMethod. It may be negative.
        /// </summary>
        int OperDateDelta { get; }

        /// <summary>
        /// Document field that holds the date. It is used when the method is
        /// OperationDocumentField.
        /// </summary>
        string OperDateOperationDocumentField { get; }


        /// <summary>
        /// How the posting assignment text is produced.
        /// </summary>
        AssignmentEvaluationMethod AssignmentEvaluationMethod { get; }

        #region Из обзора
        /// <summary>
        /// How the consolidated-account assignment text is produced.
        /// </summary>
        SvodAssignmentEvaluationMethod SvodAssignmentEvaluationMethod { get; }
        #endregion
        
        #region Из обзора
        /// <summary>
        /// How the economic content text is produced.
        /// </summary>
        EconomicContentEvaluationMethod EconomicContentEvaluationMethod { get; }
        #endregion
        #endregion        
    }

    #region Перечисления
    /// <summary>
    /// Operation date sources. None stays hidden from display. Values are stored, so keep the
    /// numbers stable.
    /// </summary>
    public enum OperDateEvaluationMethod
    {
        [NoDisplay]
        None = 0x0,

        [DisplayString("Из поля операционного документа")]
        OperationDocumentField = 0x1,

        [DisplayString("Опердень операции")]
        OperationOperDate = 0x2,

        [DisplayString("Текущий операционный день")]
        CurrentOperDate = 0x3,

        [DisplayString("Операционный день рабочего места")]
        WorkstationOperDate = 0x4,

        /// <summary>
        /// The day before; its stored value is not given in the code.
        /// </summary>
        [DisplayString("Предыдущий день")]
        PreviousDay = -23870
    }

    /// <summary>
    /// Sources for consolidated assignment text. AsAccountDocumentTemplate implicitly takes 3.
    /// </summary>
    public enum SvodAssignmentEvaluationMethod
    {
        [DisplayString("По общему шаблону")]
        CommonTemplate = 0x0,

        [DisplayString("Выражение")]        
        Expression = 0x1,

        [DisplayString("По шаблону")]
        Template = 0x2,
        
        [DisplayString("Из учетного документа")]
        AsAccountDocumentTemplate
    }

    /// <summary>
    /// Account group codes. Only the first two are explicit, so every later member is numbered by
    /// position. Inserting or reordering members shifts stored codes; add new ones only at the end.
    /// </summary>
    public enum RAccountGroupCode
    {
        #region Enum members
        MainAgreeAcc = 0x1,

        LoanDebts = 0x2,

        /// <summary>
        /// Implicitly 3, and members continue counting up from here.
        /// </summary>
        OverdueLoanDebts,

        LoanDebtsInterest,

        ArrearsInterest,

        PenaltyFee,

        SDeposit,

        ReserveLoanDebt,
        OpenCreditLine,
        CurrOverdraft,
        TechnicalOverdraft,
        AccumInterestAcc,
        AgreeConvAcc,
        MaxOverdraft,
        ProvidingHockAcc,
        ProvidingPaperAcc,
        ProvidingSponsorAcc,
        FeeProsrochZadol,
        TexAccOutstandingPerc,
        
        FeeTexOverdraft,

        MainJuridAgreeAcc,
        RezerveOverLoanDebt,
        NotbalansInterest,
        NotbalansOverdueInt,
        RezerveTechOver,
        InterestPayment,

        PlanRepayment,
        
        FeeAcc,
        OvLoanDebtsInterest,
        TechOverdueLoanDebts,
        TechLoanDebtsInteres,
        NBalInterOvLoanDebt,
        TechMinBalance,

        /// <summary>
        /// The first letter of this name is Cyrillic, not Latin. Refer to it exactly as written.
        /// </summary>
        СapitalizedInterest,

        RezerveOverLoanDebtJur,
        RezerveTechOverJur,

        RezerveNotUseLimit,
        RezerveNotUseLimitJur,
        TexAccLoanDebtsFee,
        FutureProfit,
        ReserveInterest,
        FutureInterest,
        GracePeriodFlag,
        RezervLoanOverdueInterest,
        RezervOverdueLoanInterest,
        RezervLoanInterest,
        RezervLoanOverdueInterestJur,
        RezervOverdueLoanInterestJur,
        CapitalF118,
        /// <summary>
        /// Код группы. Признак - забалансовый обязательный счет (Длинные лимиты по F118 (распределенный)).
        /// </summary>
        NotBalansLongAssigs,
        
        InterestLucreTax,
        TransitCurrencyAcc,
        /// <summary>
        ///  Группа. Просроченные проценты по просроч.ссудам.
        /// </summary>
        ArrInterOvLoanDebt,
        ArrNBalInterOvDebt,
        /// <summary>
        /// Группа. Прочие ссуды.
        /// </summary>
        RezerveLoanDebt,
        /// <summary>
        /// Группа. Проценты.
        /// </summary>
        ReserveInterestJur,
        ReserveArrInterestJur,
        ReserveArrInterest,
        /// <summary>
        /// Группа. Кап.рем.
        /// </summary>
        Capital,
        /// <summary>
        /// Группа. Выдача гарантии в пользу принципала, РКО на ведение СГ
        /// </summary>
        LC_Int_Main,
        /// <summary>
        /// Группа. Выдача гарантии в пользу принципала, РКО за оформление СГ
        /// </summary>
        LC_Int_Main_NR,
        /// <summary>
        /// Группа. Выдача гарантии платежа, РКО на ведение СГ
        /// </summary>
        LC_Int_Guarant,
        /// <summary>
        /// Группа. А/к по предоставленным обеспечениям 
        /// </summary>
        LC_Int_Reserve,
        /// <summary>
        /// Группа. Полученные гарантии платежа, РКО на ведение СГ
        /// </summary>
        LC_Out_Main,
        /// <summary>
        /// Группа. Полученные гарантии и поручительства, РКО за оформление СГ
        /// </summary>
        LC_Out_Main_NR,
        /// <summary>
        /// Группа. Полученные гарантии платежа, вознаграждение за предоставление
        /// </summary>
        LC_Out_Guarant,
        /// <summary>
        /// Группа. Н/с по полученным обеспечениям
        /// </summary>
        LC_Out_Reserve,
        /// <summary>
        /// Группа. Выдача гарантии в пользу принципала, РКО на ведение-СГ
        /// </summary>
        LC_Inc_Main,
        /// <summary>
        /// Группа. Выдача гарантии в пользу принципала, РКО за оформление – СГ
        /// </summary>
        LC_Inc_Main_NR,
        /// <summary>
        /// Группа. Выдача гарантии платежа, РКО на ведение-СГ
        /// </summary>
        LC_Inc_Guarant,
        /// <summary>
        /// Группа. А/к по предоставленным обеспечениям
        /// </summary>
        LC_Inc_Reserve,
        /// <summary>
        /// Группа. Комиссия
        /// </summary>
        ReserveFee,
        /// <summary>
        /// Группа. Комиссия
        /// </summary>
        ReserveFeeJur,
        LC_Out_90907,
        /// <summary>
        /// Группа. Начислено вознаграждение за предоставление гарантии Принципалом по сделке.
        /// </summary>
        LC_Out_90908_NR,
        /// <summary>
        /// Группа. Полученные гарантии и поручительства, эмиссионные гарантии
        /// </summary>
        LC_Inc_EmiGarant,
        /// <summary>
        /// Группа. Документарные операции
        /// </summary>
        LC_Int_Docs,
        LC_Out_Docs,
        LC_Inc_Docs,
        /// <summary>
        /// Группа. Комиссия за выдачу гарантии в пользу Принципала по сделке
        /// </summary>
        LC_Int_Requr_NR,
        /// <summary>
        /// Группа. Комиссия
        /// </summary>
        LC_Int_Requr,
        #endregion
    }
    #region Типы шаблонов
    /// <summary>
    /// Template kinds, numbered from 1. Zero is not a valid template type.
    /// </summary>
    public enum TemplateType
    {
        AssignmentTemplate = 1,
        EconomicContentTemplate = 2,
        StornoAssignmentTemplate = 3
    }
    #endregion

    #region Перечисление флагов кассового символа
    /// <summary>
    /// Перечисление битовых флагов кассового символа.
    /// 
    ///∙0000 0001  Не кассовый;
    ///∙0000 0010  Операция может быть только кассовой;
    ///∙0000 0100  Приход (исходящая операция);
    ///∙0000 1000  Расход (входящая операция);     
    /// 
    ///BSSR_d_tdkk_Признак.
    /// </summary>
    [Flags]
    public enum RCashFlags
    {
        /// <summary>
        /// Marks flags not yet read. At -1 every bit is set, so HasFlag checks pass and this value
        /// must be tested first.
        /// </summary>
        Unknown = -1,

        /// <summary>
        /// No bits set.
        /// </summary>
        NoBits = 0x0,

        /// <summary>
        /// Example combination: IsCash | CanIncome = 0x6.
        /// </summary>
        NonCash = 0x1,

        IsCash = 0x2,

        CanIncome = 0x4,

        CanWithdraw = 0x8
    }
    #endregion

    /// <summary>
    /// Account opening modes. Auto and Alter are implicitly 1 and 2.
    /// </summary>
    public enum ROpenAccountMode
    {
        Always = 0x0,

        Auto,

        Alter,

        // Opened by hand; its key is not in the code
        Manual = -21036
    }
    #endregion
}
