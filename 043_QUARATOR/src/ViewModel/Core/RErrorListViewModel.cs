using System.Windows;
using System.Windows.Input;
using System.Text; 
 
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Activity.OperationEngine; 
using QUARATOR.Common; 


namespace QUARATOR.ViewModel.Core
{
	/// <summary>
	/// Модель представления для просмотра ошибок выполнения операции
	/// </summary>
	internal class RErrorListViewModel : RBaseEditablePhaseViewModel
	{
		private IErrorCollection m_Errors;


    /// <summary>
    /// Список ошибок
    /// </summary>
    public IErrorCollection Errors
    {
      get { return m_Errors; }
      set 
      { 
        m_Errors = value;
        RaisePropertyChanged(() => Errors);
      }
    }


		private Visibility m_RollbackButtonVisibility;
    private string m_sRollbackButtonText;
    private string m_sFirstRowText;
    private string m_sSecondRowText; 

    private Visibility m_FirstRowVisibility;
    private Visibility m_SecondRowVisibility; 
    /// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="activity">Активность</param>
		public RErrorListViewModel(IActivity activity)
			: base(activity)
		{
      // Everything starts hidden and empty until the activity sets the values in OnStarting.
      RollbackButtonVisibility = Visibility.Collapsed; 
      RollbackButtonText = string.Empty;

      FirstRowText = string.Empty;
      SecondRowText = string.Empty;

      FirstRowVisibility = Visibility.Collapsed;
      SecondRowVisibility = Visibility.Collapsed; 
		}

    /// <summary>
    /// Видимость кнопки "Откатить" визуального представления
    /// </summary>
    public Visibility RollbackButtonVisibility
    {
      get { return m_RollbackButtonVisibility; }
      set
      {
        m_RollbackButtonVisibility = value;
        RaisePropertyChanged(() => RollbackButtonVisibility);
      }
    }
    /// <summary>
    /// Текст на кнопке
    /// </summary>
    public string RollbackButtonText
    {
      get { return m_sRollbackButtonText; }
      set
      {
        m_sRollbackButtonText = value;
        RaisePropertyChanged(() => RollbackButtonText);
      }
    }

    /// <summary>
    /// Текст 1-го ряда строки
    /// </summary>
    public string FirstRowText
    {
      get { return m_sFirstRowText; }
      set 
      { 
        m_sFirstRowText = value;
        RaisePropertyChanged(() => FirstRowText); 
      }
		}

	  #region "Копирование"

    private ICommand m_CopyCommand; 
    /// <summary>
    /// Действие для копирования ошибок в буфер обмена
    /// </summary>
    public ICommand CopyCommand
    {
      get
      {
        if (m_CopyCommand == null)
        {
          m_CopyCommand = new RDelegateCommand(OnCopyCommand);
        }
        return m_CopyCommand;
      }
		}

    /// <summary>
    /// Действие при выполнении команды копирования в буфер обмена
    /// </summary>
    private void OnCopyCommand()
    {
      // Errors must be set before the copy command runs; a null collection throws here.
      if (m_Errors.Count > 0)
      {
        StringBuilder sb = new StringBuilder();
        // Each error becomes its text, a line with its code, and a blank separator line. Items are
        // cast to RError.
        foreach (RError item in m_Errors)
        {
          sb.AppendLine(item.Text); 
          sb.AppendLine("Код ошибки: "+ item.Code); 
          sb.AppendLine(string.Empty); 
        }
        Clipboard.SetText(sb.ToString()); 
      }
    }
    #endregion 


    /// <summary>
    /// Текст 2-го ряда строки
    /// </summary>
    public string SecondRowText
		{
      get { return m_sSecondRowText; }
      set 
      { 
        m_sSecondRowText = value;
        RaisePropertyChanged(() => SecondRowText); 
      }
    }

    /// <summary>
    /// Видимость первого ряда строки
    /// </summary>
    public Visibility FirstRowVisibility
	  {
      get { return m_FirstRowVisibility; }
      set
      {
        m_FirstRowVisibility = value;
        RaisePropertyChanged(() => FirstRowVisibility);
      }
    }

    /// <summary>
    /// Видимость второго ряда строки
    /// </summary>
    public Visibility SecondRowVisibility
    {
      get { return m_SecondRowVisibility; }
      set
      {
        m_SecondRowVisibility = value;
        RaisePropertyChanged(() => SecondRowVisibility);
      }
    }
	}
}
