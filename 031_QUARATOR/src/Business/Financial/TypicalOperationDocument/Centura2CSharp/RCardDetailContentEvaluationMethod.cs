using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Financial.TypicalOperationDocument.Centura2CSharp
{
    /// <summary>
    /// СПОСОБ ОПРЕДЕЛЕНИЯ СОДЕРЖИМОГО
    /// </summary>
    public enum RCardDetailContentEvaluationMethod
    {
        /// <summary>
        /// Место проведения операции
        /// </summary>
        [DisplayString("Место проведения операции")]
        OperationPlace = 1,

        /// <summary>
        /// Название операции 
        /// </summary>
        [DisplayString("Название операции")]
        OperationName = 2,

        /// <summary>
        /// Строка
        /// </summary>
        [DisplayString("Строка")]
        Constant = 4,

        /// <summary>
        /// Название операционного документа 
        /// </summary>
        [DisplayString("Название операционного документа")]
        OperationDocumentName = 5,

        /// <summary>
        /// Значение аналитического признака 
        /// </summary>
        [DisplayString("Значение аналитического признака")]
        AnalitycalSignValue = 6,

    }
}
