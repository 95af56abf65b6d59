/*
 * Enum of record work modes with implicit values, Created 0 through Unblocked 5, each labelled
 * with a Russian display string through DisplayString.
 */
using QUARATOR.ViewModel.Core;

namespace QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels
{
    public enum WorkModes
    {
        [DisplayString("Создание")] 
        Created,
        [DisplayString("Редактирование")]
        Edited,
        [DisplayString("Удаление")]
        Deleted,
        [DisplayString("Блокирование")]
        Blocked,
        [DisplayString("Просмотрк")]
        Readed,
        [DisplayString("Разблокировать")]
        Unblocked,
    }
}
