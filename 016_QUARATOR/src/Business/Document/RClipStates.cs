/*
 * Numbers the clip states 0 to 5 with Russian names and English aliases for the matching screens;
 * aliases share values, so they compare equal.
 */
namespace QUARATOR.Business.Document
{
    public enum RClipStates
    {
        Создан = 0,
        Удален = 1,
        ПодготовленКРасчетам = 2,
        Рассчитан = 3,
        НеСопоставлен = 4,
        РучноеСопоставление = 5,
        // The names the matching screens use for the same states
        None = Создан,
        New = Создан,
        Deleted = Удален,
        Ready = ПодготовленКРасчетам,
        Failure = НеСопоставлен,
        ServiceFailure = НеСопоставлен,
        InProcess = РучноеСопоставление,
        Manual = РучноеСопоставление,
        HandCipher = РучноеСопоставление
    }
}
