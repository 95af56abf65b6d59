using QUARATOR.ViewModel.Core;

namespace QUARATOR.Financial.OperationDocuments
{
    /// <summary>
    /// Способ задания расчетного агента
    /// </summary>
    public enum RSettlementAgentMetod
    {
        /// <summary>
        /// Не задается
        /// </summary>
        [NoDisplay]
        No = 0,

        /// <summary>
        /// По основному объекту
        /// </summary>
        [DisplayString("По основному объекту")]
        MainObject = 1,

        /// <summary>
        /// По дополнительному объекту
        /// </summary>
        [DisplayString("По дополнительному объекту")]
        AdditionalObject = 2,

        /// <summary>
        /// По исполнителю расчетов
        /// </summary>
        [DisplayString("По исполнителю расчетов")]
        Еxecutor = 3,

        /// <summary>
        /// По другим объектам
        /// </summary>
        [DisplayString("По другим объектам")]
        OtherObjects = 4,

        /// <summary>
        /// По операционному документу
        /// </summary>
        [DisplayString("По операционному документу")]
        OperationDocuments = 5
    }
}
