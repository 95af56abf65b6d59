namespace QUARATOR.Business.TypeManager.Report
{
    using QUARATOR.ViewModel.Core;

    /// <summary>
    /// The numbers are explicit and not in declaration order, so members may be reordered, but
    /// changing a number changes which type a stored value means.
    /// </summary>
    public enum RReportType
    {
        /// <summary>
        /// Zero is the default of the enum, so an unset field reads as NoType.
        /// </summary>
        [DisplayString("<нет>")]
        NoType = 0,
        /// <summary>
        /// DisplayString is the text shown in lists; the trailing space is part of the text.
        /// </summary>
        [DisplayString("Автоматический подбор связей ")]
        AutomaticSelectionLinks = 14,
        [DisplayString("Выявление подозрительных операций")]
        PodozritOperation = 10,
        [DisplayString("Договора физических лиц")]
        NaturalAgreement = 1,
        [DisplayString("Другие печатные формы")]
        OtherPrintingDocument = 5,
        [DisplayString("Договора юридических лиц")]
        EntitiesAgreement = 6,
        [DisplayString("Документы-дополнения к договорам юридических лиц")]
        EntitiesAgreementAdditional = 7,
        [DisplayString("Документы-дополнения к договорам физических лиц")]
        NaturalAgreementAdditional = 3,
        [DisplayString("Исходные документы")]
        SourceDocument = 4,
        [DisplayString("Отчет для дерева выбора")]
        TreeSearchingReport = 11,
        [DisplayString("Программный отчет")]
        ProgrammingReport = 8,
        [DisplayString("Учетные документы")]
        AccountDocument = 2,
        /// <summary>
        /// This value is 9 and is declared out of numeric order among its neighbours.
        /// </summary>
        [DisplayString("Стандартная центуровская справка")]
        StandardTableWindowReport = 9,
        [DisplayString("XML-документ")]
        XMLDocument = 12,
        [DisplayString("Состав именованных списков")]
        ListsNamed = 13,
        [DisplayString("Регламентное задание")]
        RoutineTask = 15,
        [DisplayString("Формирование текста уведомления")]
        FormationTextNotification = 16,
        [DisplayString("Источник аналитических признаков")]
        AnaliticalSignReport = 17,
        [DisplayString("Формирование сопроводительной информации")]
        AccompanyingInformation = 18,
        [DisplayString("Создание заявки на отложенную операцию")]
        CreateRequestReport = 19,
        [DisplayString("Чтение заявки на отложенную операцию")]
        ReadRequestReport = 20,
        [DisplayString("Просмотр заявки на отложенную операцию")]
        ViewRequestReport = 21,
        /// <summary>
        /// Highest value in use; pick a new unused number for any new type.
        /// </summary>
        [DisplayString("Отчет профиля аудирования")]
        AuditProfileReport = 22,

        // Presentation of metadata; its database code is not given in the code
        MetaDataPresentation = 23,

        // Tabular report and XAML form with report parameters (the report editor's types); database codes not given in the code
        Tabular = -27301,
        XamlWithReportParameters = -27300,
        // Report whose form a typical notification exports (the notification editor's type); database code not given in the code
        ExportToReport = -22940,
        // Printed form of a typical accounting document; database code not given in the code
        FormReportForDocument = -23900,
        // Report on an account (the operation document editor's account reports); database code not given in the code
        Счет = -23979,
    }
}
