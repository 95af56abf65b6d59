using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Card
{
    /// <summary>
    /// Stored by numeric value. None sits at 1000, outside the sequence of working states.
    /// </summary>
    public enum RFirmStatus
    {
		NotBlocked = 0, //Объект функционирует
        Blocked = 1, //Блокировано по сроку или причине
        Deleted = 2, //Удалено
        Reserv = 3, //Не введено в действие
        EquierFirm = 4,
        AgentFirm = 5, //Банк агент
        None = 1000
    }
}
