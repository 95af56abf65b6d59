/*
 * Gives message purpose codes names with explicit values, so reordering members changes no value.
 */
namespace QUARATOR.Card.DALDAVEL.Application.ViewModels
{
    /// <summary>
    /// Код назначения сообщения
    /// </summary>
    public enum CodePurposeMessage
    {
        /// <summary>
        /// No member has value 0, so the type's default matches no named case.
        /// </summary>
        OriginalTransaction = 200,
        RefuseTransaction = 202,
        RepeatTransaction = 205,
        PartialRepeatTransaction = 282,
        FullCancelTransaction = 400,
        PartialCancelTransaction = 401,
        CancelRepeatTransaction = 445,
        ReturnPayment = 450,
        RepeatReturnPayment = 451,
        PartialReturnPayment = 453,
        RepeatPartialReturnPayment = 454
    }
}
