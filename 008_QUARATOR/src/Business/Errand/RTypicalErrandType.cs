using System;

using QUARATOR.Common;
using QUARATOR.Business.Bank;
using QUARATOR.Business.Customer.Errand;
using QUARATOR.Business.OprPayment;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Errand
    {
    #region Категории типовых поручений

    /// <summary>
    /// Категории типовых поручений
    /// </summary>
    public enum RTypicalErrandCategories : int
        {
        /// <summary>
        /// Не задана
        /// </summary>
        [DisplayString("<Не задано>")]
        UnKnown = 0,

        /// <summary>
        /// Произвольные переводы по заданным реквизитам в валюте счета.
        /// </summary>
        [DisplayString("Произвольные переводы по заданным реквизитам в валюте счета")]
        ArbitraryRemittance = 9,

        /// <summary>
        /// Переводы между счетами клиента
        /// </summary>
        [DisplayString("Переводы между счетами клиента")]
        BetweenAccountRemittance = 13,

        /// <summary>
        /// Зачисление средств с внешнего счета
        /// </summary>
        [DisplayString("Зачисление средств с внешнего счета")]
        CreditFromExternalAccount = 18,

        /// <summary>
        /// Списание средств на внешний счет
        /// </summary>
        [DisplayString("Списание средств на внешний счет")]
        DebtToExternalAccount = 19,

        /// <summary>
        /// Коммунальные платежи
        /// </summary>
        [DisplayString("Коммунальные платежи")]
        CommunalPayment = 47,

        /// <summary>
        /// Запуск операции без первичного документа
        /// </summary>
        [DisplayString("Запуск операции без первичного документа")]
        StartOperation = 112
        }
    #endregion

    #region Режимы определения параметра типового поручения

    /// <summary>
    /// Режимы определения параметра типового поручения (перечисление)
    /// </summary>
    public enum RTypicalErrandParameterDefenitionModes : int
        {
        /// <summary>
        /// Не определено
        /// </summary>
        [DisplayString("Не определено")]
        Unknown = 0,

        /// <summary>
        /// Обязательно переопределяется для каждого поручения
        /// </summary>
        [DisplayString("Обязательно переопределяется для каждого поручения")]
        Unique = 1,

        /// <summary>
        /// Одинаково для всех поручений данного типа/категории
        /// </summary>
        [DisplayString("Одинаково для всех поручений данного типа/категории")]
        Equally = 2,

        /// <summary>
        /// Возможно переопределение для каждого поручения
        /// </summary>
        [DisplayString("Возможно переопределение для каждого поручения")]
        MayRedefinition = 3
        }



    #endregion

    #region Режимы вычисления параметра типового поручения

    /// <summary>
    /// Режимы вычисления параметра типового поручения (перечисление)
    /// </summary>
    public enum RTypicalErrandParameterCalculationModes : int
        {
        /// <summary>
        /// Выражение/Запрос
        /// </summary>
        [DisplayString("Выражение/Запрос")]
        Expression = 1,

        /// <summary>
        /// Константа
        /// </summary>
        [DisplayString("Константа")]
        Constant = 2
        }
    #endregion

    #region Обозначения параметра типового поручения

    /// <summary>
    /// Обозначения параметра типового поручения (перечисление)
    /// </summary>
    public enum RTypicalErrandParameterDesignations : int
        {
        /// <summary>
        /// Аналитический признак
        /// </summary>
        [DisplayString("Аналитический признак")]
        AnalyticalSign = 1,

        /// <summary>
        /// Поле первичного документа
        /// </summary>
        [DisplayString("Поле первичного документа")]
        OperationDocumentParameter = 2,

        /// <summary>
        /// Пользовательский признак
        /// </summary>
        [DisplayString("Пользовательский признак")]
        StandardParameter = 3,

        /// <summary>
        /// Специализированный параметр
        /// </summary>
        [DisplayString("Специализированный параметр")]
        UserParameter = 4
        }

    #endregion

    #region Типы параметров в типовом поручении

    /// <summary>
    /// Типы параметров в типовом поручении (перечисление)
    /// </summary>
    public enum RTypicalErrandParameterTypes : int
        {
        /// <summary>
        /// Число
        /// </summary>
        [DisplayString("Число")]
        Number = 1,

        /// <summary>
        /// Строка
        /// </summary>
        [DisplayString("Строка")]
        String = 2,

        /// <summary>
        /// Дата
        /// </summary>
        [DisplayString("Дата")]
        Date = 3
        }

    #endregion
    }
