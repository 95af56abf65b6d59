using QUARATOR.Activity.Core;
using QUARATOR.Client.DALDAVEL.Applications.ViewModels;
using QUARATOR.Client.DALDAVEL.Presentation;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Client.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Активность контактной информации клиента для отправки SMS.
    /// </summary>
    internal class ClientInfoForSMSNotifyActivity : RBasePhaseActivity
  {
    #region Конструкторы
    /// <summary>
    /// Конструктор класса. Конструктор совместим со скриптом и фазами банковских операций.
    /// </summary>
    /// <param name="scriptState">Состояние выполнения операции.</param>
    public ClientInfoForSMSNotifyActivity(IScriptState scriptState)
      : base(scriptState)
    {}
    #endregion

    #region Методы/свойства для запуска активности

    #region Параметры для активности
    /// <summary>
    /// Режим работы активности: редактирование или выбор контакт. информации из списка конт.информации
    /// </summary>
    [ActivityParameter(AlternativeName = "РежимВыбора")]
    public BoolWrapper IsSelectionMode { get; set; }
    
     /// <summary>
    /// Идентификатор клиента
    /// </summary>
    [ActivityParameter(AlternativeName = "ИДКлиента")]
    public NumberWrapper ClientID { get; set; }

    /// <summary>
    /// Идентификатор контактной информации клиента
    /// </summary>
    [ActivityParameter(AlternativeName = "ИДКонтактнойИнформации")]
    public NumberWrapper ContactInfoID { get; set; }

    /// <summary>
    /// Маска для отображения контактной информации клиента
    /// </summary>
    [ActivityParameter(AlternativeName = "МаскаОтображенияКонтактнойИнформации")]
    public StringWrapper MaskForContactInfo { get; set; }
    /// <summary>
    /// Признак того, что телефон будет взят из регистрации подписки на рассылку.
    /// </summary>
    [ActivityParameter(AlternativeName = "ИспользоватьТелефонИзРегистрацииРассылки")]
    public BoolWrapper UseI21 { get; set; }
    #endregion

    #region Методы RBaseVisualActivity
    /// <summary>
    /// Метод формирования модели представления.
    /// </summary>
    protected override IViewModel OnGetViewModel()
    {
        // The view model reads ClientID, ContactInfoID, MaskForContactInfo and the flags from this
        // activity.
        return new ClientInfoForSMSNotifyViewModel(this);
    }

    /// <summary>
    /// Метод формирования представления.
    /// </summary>
    protected override QUARATOR.View.Core.IView OnGetView()
    {
        // View for choosing or editing the client's contact used for SMS alerts.
        return new ClientInfoForSMSNotifyView();
    }

    /// <summary>
    /// Метод инициализации активности. 
    /// </summary>
    /// <param name="activityParameters">Параметры активности.</param>
    protected override void OnStarting(IActivityParameters activityParameters)
    {
      // Missing flags default to false before the base start, so the view model always reads a
      // non-null value.
      if (IsSelectionMode.IsNull)
        IsSelectionMode.Value = false;
      // When false, the phone is not taken from the mailing subscription registration.
      if (UseI21.IsNull)
        UseI21.Value = false;
      
      // Must come after the defaults above so the base start sees filled flags.
      base.OnStarting(activityParameters);
    }
    #endregion
    #endregion
  }
}
