namespace QUARATOR.Business.Address
{
    /// <summary>
    /// Язык наименования страны в адресе: Russian gives the local name, Global the English one.
    /// </summary>
    public enum LanguageCountryName
    {
        Global = 0,
        Russian = 1,

        Eng = Global,
        LangEnglish = Global,
    }
}
