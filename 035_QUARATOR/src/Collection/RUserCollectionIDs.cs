namespace QUARATOR.Collection
{
    /// <summary>
    /// Идентификаторы элементов пользовательских справочников
    /// </summary>
    public static class RUserCollectionIDs
    {
        /// <summary>
        /// Причины закрытия договоров
        /// </summary>
        public enum REASONCLOSEPRODAGRS
        {
            // Закрытие договора по инициативе кредитной организации; its id in the list is not given in the code
            CTRG = -26904
        }
    }
}
