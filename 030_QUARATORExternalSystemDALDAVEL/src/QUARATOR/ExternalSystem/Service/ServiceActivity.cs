/*
 * A phase activity takes a provider system name and a node-type number, picks one of three named
 * windows from the script's visual state as its content, and builds an AnyServiceModel carrying
 * both values. It then binds the Add, Save, Delete and Cancel commands on that content.
 * OnGetViewModel must run before OnGetView for the selected content to be shown, because the
 * content field starts as an empty element and is replaced only there.
 */
using System;
using System.Windows.Input;
using QUARATOR.Common;

namespace QUARATOR.ExternalSystem.Service
{
  public class ServiceActivity : QUARATOR.Activity.Core.RBasePhaseActivity
  {
    /// <summary>
    /// Required parameter; its Russian alternative name means provider system name. When it is
    /// null, OnGetViewModel shows an error and returns no model.
    /// </summary>
    [QUARATOR.Activity.Core.ActivityParameter(AlternativeName = "СистемноеИмяПровайдера")]
    private QUARATOR.Core.StringWrapper ProviderSysName { get; set; }
    /// <summary>
    /// Optional node-type parameter, whose Russian alternative name means node type. Null counts as
    /// 0; 0, 1 and 2 each select a window, and any other number throws.
    /// </summary>
    [QUARATOR.Activity.Core.ActivityParameter(AlternativeName = "ТипУзла")]
    private QUARATOR.Core.NumberWrapper Owner { get; set; }
    private AnyServiceModel serviceModel;
    /// <summary>
    /// Starts as an empty element so that OnGetView always has something to wrap; OnGetViewModel
    /// replaces it with the selected window's XAML content.
    /// </summary>
    System.Windows.FrameworkElement ContentElement = new System.Windows.FrameworkElement();
    public ServiceActivity(QUARATOR.Core.OperationEngine.IScriptState scriptState) : base(scriptState) { }

    protected override QUARATOR.View.Core.IView OnGetView()
    {
      return QUARATOR.Controls.Xaml.ReportHelper.SetIViewAsRoot(ContentElement);
    }
    protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
    {
      QUARATOR.PresentationCore.RResourceDictionary.Init();
      //Параметры
      if (ProviderSysName.IsNull)
      {
        REnvironment.Current.ShowExceptionMessage(new Exception("Не задан обязательный параметр Системное Имя провайдера!"));
        return null;
      }
      string providerSysName = this.ProviderSysName.Value;
      int intOwner = Owner.IsNull ? 0 : Convert.ToInt32(Owner.Value);
      // 0 selects MigomMaster for administrator editing, 1 selects MigomNode for a node, and 2
      // selects MigomServer for a server.
      switch (intOwner)
      {
        case 0://Админ по серверу и узлам
          {
            ContentElement = (System.Windows.FrameworkElement)base.ScriptState.Visual.Windows.Find("MigomMaster").XAMLContent;
            if (ContentElement == null)
            {
              REnvironment.Current.ShowExceptionMessage(new Exception("Не найден xml узел MigomMaster"));
            }
          }
          break;
        case 1://узел
          {
            ContentElement = (System.Windows.FrameworkElement)base.ScriptState.Visual.Windows.Find("MigomNode").XAMLContent;
            if (ContentElement == null)
            {
              REnvironment.Current.ShowExceptionMessage(new Exception("Не найден xml узел MigomNode"));
            }
          }
          break;
        case 2://сервер
          {
            ContentElement = (System.Windows.FrameworkElement)base.ScriptState.Visual.Windows.Find("MigomServer").XAMLContent;
            if (ContentElement == null)
            {
              REnvironment.Current.ShowExceptionMessage(new Exception("Не найден xml узел MigomServer"));
            }
          }
          break;
        default:
          {
            // Any node type outside 0 to 2 throws before a model exists. The message lists the
            // three allowed values and the received parameter.
            throw new Exception("Параметер ТипУзла может быть:\n0-редактирование как администратор \n1-редактирование узла \n2-редактирование сервера\n Параметр" + Owner.ToString());
          }
      }
      // The model must exist before AddCommands runs, because the Add, Save and Delete handlers
      // are bound to its methods.
      serviceModel = new AnyServiceModel(this);
      serviceModel.Owner = intOwner;
      serviceModel.ProviderSysName = providerSysName;
      AddCommands(ContentElement);
      return serviceModel;
    }
    /// <summary>
    /// Registers four commands on the given element. Add, Save and Delete route both execute and
    /// can-execute to the model, while Cancel gets only an execute handler and a null can-execute
    /// handler.
    /// </summary>
    private void AddCommands(System.Windows.FrameworkElement Form)
    {
      QUARATOR.Controls.Xaml.QUARATORCommands.AddCommand(Form,
        QUARATOR.Controls.Xaml.QUARATORCommands.Add,
        new ExecutedRoutedEventHandler(serviceModel.AddExecuted),
        new CanExecuteRoutedEventHandler(serviceModel.CanAddExecuted));
      QUARATOR.Controls.Xaml.QUARATORCommands.AddCommand(Form,
        QUARATOR.Controls.Xaml.QUARATORCommands.Save,
        new ExecutedRoutedEventHandler(serviceModel.SaveExecuted),
        new CanExecuteRoutedEventHandler(serviceModel.CanSaveExecuted));
      QUARATOR.Controls.Xaml.QUARATORCommands.AddCommand(Form,
        QUARATOR.Controls.Xaml.QUARATORCommands.Delete,
        new ExecutedRoutedEventHandler(serviceModel.DeleteExecuted),
        new CanExecuteRoutedEventHandler(serviceModel.CanDeleteExecuted));
      QUARATOR.Controls.Xaml.QUARATORCommands.AddCommand(Form,
        QUARATOR.Controls.Xaml.QUARATORCommands.Cancel,
        new ExecutedRoutedEventHandler(CancelExecuted),
        null);
    }
    private void CancelExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      // Cancel ends this activity directly without consulting the model.
      Terminate();
    }
  }
}
