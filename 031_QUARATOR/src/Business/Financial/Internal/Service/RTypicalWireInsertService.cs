using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.Financial.Internal.TypeManager;

namespace QUARATOR.Business.Financial.Internal.Service
{
  /// <summary>
  /// Выполняет вставку типовой проводки
  /// </summary>
  [RServiceName("FINANCIALSHEMA.TypicalWire_Insert", AutoAddErrorParam = true)]
  internal class RTypicalWireInsertService : RTypicalWireDeleteService
  {
    /// <summary>
    /// Номер операции
    /// </summary>
    [RServiceProperty("p_nDocumentNumber")]
    public decimal DocumentNumber
    {
      get;
      set;
    }

    /// <summary>
    /// ИД-Бух.документа в конфигураторе, формирующего типовую проводку
    /// </summary>
    [RServiceProperty("p_nAccountngDocumentID")]
    public decimal AccountngDocumentID
    {
      get;
      set;
    }

    /// <summary>
    /// Признак куда отражать сумму в типовой проводке (Дт Кт свободно)(1) или только в кт если график Дт, дт-если график карт (2) или слева дт справа кт (3)
    /// </summary>
    [RServiceProperty("p_nAppropriatSummSignCondition")]
    public int AppropriatSummSignCondition
    {
      get;
      set;
    }

    /// <summary>
    /// Имя счёта по Дебету
    /// </summary>
    [RServiceProperty("p_sDebitAccountName")]
    public string DebitAccountName
    {
      get;
      set;
    }

    /// <summary>
    /// Выражение для вычисления суммы по дебету 
    /// </summary>
    [RServiceProperty("p_sDebitSummName")]
    public string DebitSummName
    {
      get;
      set;
    }

    /// <summary>
    /// Имя счёта по Кредиту
    /// </summary>
    [RServiceProperty("p_sCreditAccountName")]
    public string CreditAccountName
    {
      get;
      set;
    }

    /// <summary>
    /// Выражение для вычисления суммы по кредиту 
    /// </summary>
    [RServiceProperty("p_sCreditSummName")]
    public string CreditSummName
    {
      get;
      set;
    }

    /// <summary>
    /// Текст графического условия в колонке для Oracle
    /// </summary>
    [RServiceProperty("p_sPLSQLCriteria")]
    public string CompiledCriteria
    {
      get;
      set;
    }

    /// <summary>
    /// Текст графического условия в колонке
    /// </summary>
    [RServiceProperty("p_sCriteria")]
    public string Criteria
    {
      get;
      set;
    }

    /// <summary>
    /// Выражение для вычисления Валютировки
    /// </summary>
    [RServiceProperty("p_sValueDateExpression")]
    public string ValueDateExpression
    {
      get;
      set;
    }

    /// <summary>
    /// Выражение для вычисления Значения в колонке если это строковое значение
    /// </summary>
    [RServiceProperty("p_sAssignmentExpr")]
    public string AssignmentExprression
    {
      get;
      set;
    }

    /// <summary>
    /// Выражение для вычисления Значения в колонке  СВОД если это строковое значение
    /// </summary>
    [RServiceProperty("p_sSvodAssignmentExpr")]
    public string SvodAssignmentExprression
    {
      get;
      set;
    }

    /// <summary>
    /// Выражение для расчета колонки ЭС
    /// </summary>
    [RServiceProperty("p_sEconomicContentExpr")]
    public string EconomicContentExpression
    {
      get;
      set;
    }

    /// <summary>
    /// Имя счёта по положительн. курсовым разницам
    /// </summary>
    [RServiceProperty("p_sRatePlusAccountName")]
    public string RatePlusAccountName
    {
      get;
      set;
    }

    /// <summary>
    /// Имя счёта по отрицательн. курсовым разницам
    /// </summary>
    [RServiceProperty("p_sRateMinusAccountName")]
    public string RateMinusAccountName
    {
      get;
      set;
    }

    /// <summary>
    /// Выражение для расчета суммы курсовой разницы
    /// </summary>
    [RServiceProperty("p_sDifferenceSummName")]
    public string DifferenceSummName
    {
      get;
      set;
    }

    /// <summary>
    /// Выражение для расчета суммы актива
    /// </summary>
    [RServiceProperty("p_sConversionRateSummaName")]
    public string ConversionRateSummaName
    {
      get;
      set;
    }

    /// <summary>
    /// Флаги обработки Документа - Количество или колонки
    /// </summary>
    [RServiceProperty("p_sDocumentFlags")]
    public string DocumentFlags
    {
      get;
      set;
    }

    /// <summary>
    /// Имя печатаемого отчета для документа 
    /// </summary>
    [RServiceProperty("p_sPrintReportName")]
    public string PrintReportName
    {
      get;
      set;
    }

    /// <summary>
    /// Комментарий
    /// </summary>
    [RServiceProperty("p_sComment")]
    public string Comment
    {
      get;
      set;
    }

    /// <summary>
    /// Буквенный символ НЦ по дебету
    /// </summary>
    [RServiceProperty("p_sDebitSymbolNationalCurrency")]
    public string DebitSymbolNationalCurrency
    {
      get;
      set;
    }

    /// <summary>
    /// Буквенный символ ВВ.по дебету
    /// </summary>
    [RServiceProperty("p_sDebitSymbolForeignCurrency")]
    public string DebitSymbolForeignCurrency
    {
      get;
      set;
    }

    /// <summary>
    /// Буквенный символ НЦ по кредиту
    /// </summary>
    [RServiceProperty("p_sCreditSymbolNationalCurency")]
    public string CreditSymbolNationalCurrency
    {
      get;
      set;
    }

    /// <summary>
    /// Буквенный символ ВВ.по кредиту
    /// </summary>
    [RServiceProperty("p_sCreditSymbolForeignCurrency")]
    public string CreditSymbolForeignCurrency
    {
      get;
      set;
    }
  }
}
