/*
 * Numbers the register states; no state takes the value 3 or 7 to 9.
 */
namespace QUARATOR.Business
{
    public enum ReestrStates
    {
        Создан = 0,
        СопоставленСПлатежнымПоручением = 1,
        Исполнен = 2,
        ОжидаетПлатежноеПоручение = 4,
        РучноеСопоставление = 5,
        НеПринятAбс = 6,
        Отозван = 10
    }
}
