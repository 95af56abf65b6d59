using QUARATOR.Core;
using QUARATOR.Core.Attributes;




namespace QUARATOR.TypeManager.OperationInXML.Save
{
    /// <summary>
    /// Тип объекта, на который есть ссылка
    /// </summary>
    public enum RefObjectType
    {
        /// <summary>
        /// Это корневая операция, перечисления не содержится в БЗ
        /// </summary>
        Root,
        /// <summary>
        /// Root is implicitly 0; the explicit values are not contiguous (no 6 to 10), so they must
        /// not be treated as an index range.
        /// </summary>
        PhaseInOperation = 1,
        OperaInOperation = 2,
        ReportInOperation = 3,
        ReportInTransition = 4,
        OperationInTransition = 5,
        OperationExecutedInAction = 11,
        OperationExclusionInAction = 12,
        ReoprtInAction = 13

    }
}
