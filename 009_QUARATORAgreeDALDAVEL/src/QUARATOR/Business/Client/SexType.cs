/*
 * Sex with display labels: Man is 1, Woman is 0 and undefined is 2.
 */
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Client
{
    public enum SexType
    {
        [DisplayString("Мужской")]
        Man = 1,
        [DisplayString("Женский")]
        Woman = 0,
        [DisplayString(" ")]
        undefined = 2,
    }
}
