/*
 * Lists six kinds of reference, numbered 1 to 6, each tagged with a display label.
 */
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Card
{
    /// <summary>
    /// An uninitialised field of this type holds 0, which names no member, so code reading it must
    /// cope with an undefined value.
    /// </summary>
    public enum TypeRefference
    {
        [DisplayString("введенное или принятое из электронного журнала")]
        TPRF_ORIGINAL = 1,
        [DisplayString("повторное на отказ")]
        TPRF_POSTREJECT = 2,
        [DisplayString("принятое пакетное сообщения из клирингового файла")]
        TPRF_RECEIVED = 3,
        [DisplayString("введенное от имени процессора")]
        TPRF_PROCESSOR = 4,
        [DisplayString("введённое первое представление на возврат платежа")]
        TPRF_REPRESENTMENT = 5,
        [DisplayString("принятое единичное сообшение из клирингового файла")]
        TPRF_NPRECEIVED = 6,
    }
}
