namespace QUARATOR.Business.TypeManager
{
    /// <summary>
    /// The value of a phase parameter inside one operation. It is either a constant or an
    /// expression. When IsExpression is set, the value has to be computed through ExecutionScript.
    /// </summary>
    public interface ITypicalPhaseParameterInOperation
    {
        /// <summary>
        /// Для получения данного этапа
        /// </summary>
        ITypicalPhaseInOperation TypicalPhaseInOperation { get; }
        /// <summary>
        /// Типовой параметр этапа
        /// </summary>
        ITypicalPhaseParameter TypicalPhaseParameter { get; }
        /// <summary>
        /// Имеется ввиду выражение, если параметр указан через выражение, хранимое в ORIGINAL_EXPRESSION - 
        /// поле типового этапа. Либо значение параметра.
        /// </summary>
        string Expression { get; }
        /// <summary>
        /// Нужно для указания является ли параметр пустым
        /// </summary>
        bool IsEmpty { get; }
        /// <summary>
        /// выбранный язык для быстрой (без интерпретации выражения) проверки, расчётный
        /// </summary>
        LanguagesOfScript Language { get; }
        /// <summary>
        /// значение для поля ORIGINAL_LANGUAGE, берется "как есть" 
        /// </summary>
        string OriginalLanguage { get; }
        /// <summary>
        /// выявляет признак, сделать быструю проверку на Null job'a невозможно, т.е. выражение или тело хранимой процедуры (лямбда-выражения)
        /// </summary>
        bool IsExpression { get; }
        /// <summary>
        /// возвращает соответствующий код задания для вычисления выражения, может принимать значение Null
        /// </summary>
        string ExecutionScript { get; }
    }
}
