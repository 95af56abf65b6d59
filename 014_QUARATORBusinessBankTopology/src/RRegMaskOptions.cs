namespace QUARATOR.Business.BankTopology
{
    /// <summary>
    /// The numbers identify the search modes, so reordering or renumbering them changes how a mask
    /// is read.
    /// </summary>
    public enum RRegMaskOptions
    {
        //без спецсимволов
        Simple = 0,
        // спецсимволы как в LIKE =_%
        Exactly = 1,
        //спецсимволы как в LIKE, но используются пробелы для разделения
        WholeWord = 2,
        //спецсимволы как в LIKE, начало строки =%
        Begin = 3,
        //спецсимволы как в LIKE, конец строки =%
        End = 4,
        //спецсимволы как в LIKE, начало слова =_% _%
        WordBegin = 5,
        //спецсимволы как в LIKE, конец слова =% %_
        WordEnd = 6,
        //регулярные выражения
        RegularExpression = 7
    }
}
