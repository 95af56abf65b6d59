namespace QUARATOR.Collection
{
    /// <summary>
    /// Access tag codes for rights checks; the numbers are explicit and have gaps, so never
    /// renumber a member.
    /// </summary>
    public enum RAccessTagType
    {
        ///<summary>Работа с объектом "Договор"</summary>
        AGREE = 301,
        ///<summary>Работа с коллекцией объектов "Клиент" (просмотр, редактирование)</summary>
        NATURAL_CLIENT = 302,
        ///<summary>Работа с объектом "Счет"</summary>
        ACCOUNT = 303,
        ///<summary>Работа с коллекцией объектов "Организация" (просмотр, редактирование, добавление, удаление)</summary>
        ORGANIZATION = 304,
        ///<summary>Работа с объектом "Диапазон ИД клиентов"</summary>
        DIAPAZON = 305,
        ///<summary>Формирование отчетов</summary>
        REPORT = 306,
        ///<summary>Просмотр атрибутов</summary>
        ATRIBUTE_VIEW = 307,
        ///<summary>Редактирование атрибутов</summary>
        ATTRIBUTE_EDIT = 308,
        ///<summary>Работа с коллекцией объектов "Юр. лицо" (просмотр, редактирование)</summary>
        LEGAL_CLIENT = 309,
        ///<summary>Работа с типовыми связями</summary>
        TYPICAL_LINK = 311,
        ///<summary>Работа с типовыми ограничениями</summary>
        TYPICAL_RESTRICTION = 312,
        ///<summary>Работа с коллекцией объектов "Поручение"</summary>
        ERRAND = 314,
        ///<summary>Работа с коллекцией объектов "Поручение" (просмотр)</summary>
        ERRAND_VIEW = 315,
        ///<summary>Работа с коллекцией объектов "Поручение" (редактирование, удаление)</summary>
        ERRAND_EDIT = 316,
        ///<summary>Работа с аккредитивами в системе гарантий Банка</summary>
        LETTER_CREDIT = 319
    }
}
