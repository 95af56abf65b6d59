using System.Collections.Generic;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core;
using System.ComponentModel;

namespace QUARATOR.Business.Core
{
    /// <summary>
    /// Проверка значений предиката
    /// </summary>
    public interface IPredicateChecker
    {
        /// <summary>
        /// Результат компиляции
        /// </summary>
        string CompilationResult { get; }

        /// <summary>
        /// язык выражения
        /// </summary>
        LanguagesOfScript Language { get; set; }

        /// <summary>
        /// Условие.
        /// </summary>
        string Condition { get; set; }

        /// <summary>
        /// Типы и наименования переменных вместе с шагом при необходимости заполнения дискретных значений
        /// типа : "var1 as : Type; var2 as : Type = value1; var3 as : Type = value2, value3,.., valueN"
        /// </summary>
        IList<INamedValueDescription> VariableDescriptionList { get; set; }

        /// <summary>
        /// Выполняет вычисление предиката
        /// </summary>
        /// <param name="inputParam">Наименования атрибутов и значения.</param>
        /// <returns>результат вычисления</returns>
        bool Calculate(IList<ICheckedNamedValue> inputParam);

        /// <summary>
        /// Тестрование предиката
        /// </summary>
        void Test();
        /// <summary>
        /// Инициализация
        /// </summary>
        /// <param name="parametersDescription">Ограничения на параметры</param>
        /// <param name="сondition">Условие</param>
        /// <param name="language">Язык выражения</param>
        void Init(IList<INamedValueDescription> parametersDescription, string сondition, LanguagesOfScript language = LanguagesOfScript.CSharp);

        /// <summary>
        /// Declared here directly, since the interface does not inherit INotifyPropertyChanged.
        /// </summary>
        event PropertyChangedEventHandler PropertyChanged;
    }
}
