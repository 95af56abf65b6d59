using QUARATOR.Activity.Core;
using QUARATOR.Client.DALDAVEL.Applications.ViewModels;
using QUARATOR.Client.DALDAVEL.Presentation;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;
using QUARATOR.Business.Client;

namespace QUARATOR.Client.DALDAVEL.Applications.Activities
{
  /// <summary>
  /// Активность для отображения расширенных данных клиента
  /// </summary>
  public class HistoricalClientViewFormActivity : RBaseEditableVisualActivity
  {
    /// <summary>
    /// Not a phase activity: the caller fills the properties below directly before the view is
    /// shown.
    /// </summary>
    protected override IView OnGetView()
    {
      return new HistoricalClientViewFormView();
    }

    protected override IViewModel OnGetViewModel()
    {
      // All values are passed as they stand when the view model is built; changing them later does
      // not reach it.
      return new HistoricalClientViewFormViewModel(this, Title, Client, IsReadOnly, ClientIsEnabled, 
                                                   ClientSelectedDocument, DisableClientDocumentSelection,
                                                   HidePopupCloseButton);
    }

    /// <summary>
    /// Заголовок окна расширенных данных клиента
    /// </summary>
    public string Title { get; set; }

    /// <summary>
    /// Данные клиента для просмотра расширенных данных
    /// </summary>
    public RHistoricalClient Client { get; set; }

    /// <summary>
    /// Признак того, что данные только для отображения. False - режим редактирования
    /// </summary>
    public bool IsReadOnly { get; set; }

    /// <summary>
    /// Признак доступности данных клиента
    /// </summary>
    public bool ClientIsEnabled { get; set; }

    /// <summary>
    /// Выделенный документ в списке документов
    /// </summary>
    public RHistoricalClientIdentDoc ClientSelectedDocument { get; set; }

    /// <summary>
    /// Отключить возможность менять документ
    /// </summary>
    public bool DisableClientDocumentSelection { get; set; }

    /// <summary>
    /// Отключает кнопку закрыть в шапке расширенных данных клиента
    /// </summary>
    public bool HidePopupCloseButton { get; set; }
  }
}
