namespace QUARATOR.Business.Document
{
    public enum RClipStates
    {
        /// <summary>
        /// These numbers are stored, so they must not be renumbered.
        /// </summary>
        Создан = 0,
        Удален = 1,
        ПодготовленКРасчетам = 2,
        Рассчитан = 3,
        НеСопоставлен = 4,
        РучноеСопоставление = 5
    }
}
