using System.Windows;

using QUARATOR.View.Core;
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.View.OperationEngine; 
using QUARATOR.ViewModel.Core; 
using QUARATOR.Common; 
 

namespace QUARATOR.Activity.OperationEngine
{
    /// <summary>
    /// Активность списка ошибок
    /// </summary>
    internal class RErrorListActivity : RBaseVisualActivity
    {
        private IErrorCollection m_Errors;
        private string m_sRollbackButtonText;
        private string m_sFirstRowText;
		    private string m_sSecondRowText; 
        private string m_Title; 

        /// <summary>
        /// Конструктор
        /// </summary>
        public RErrorListActivity()
        {
          // Defaults used when the activity is created without StartErrorListActivity; that method
          // overwrites the button text with its argument.
          Title = "Ошибки выполнения операции"; 
          RollbackButtonText = "Откатить"; 
        }

        /// <summary>
        /// Запустить активность списка ошибок.
        /// </summary>
        /// <param name="errColl">Список ошибок</param>
        /// <param name="rollbackButtontext">Текст кнопки откатить. 
        /// При пустой строке кнопка прячется</param>
        /// <param name="firstRowText">Текст первой строки.
        /// При пустой строке строка прячется</param>
        /// <param name="secondRowText">Текст второй строки.
        /// При пустой строке строка прячется</param>
        public static void StartErrorListActivity(RErrorCollection errColl, string rollbackButtontext,
          string firstRowText, string secondRowText)
        {
			// With an empty collection nothing is shown. errColl must not be null.
			if (errColl.Count > 0)
			{
			  RErrorListActivity act = RActivityFactory.Current.CreateActivity<RErrorListActivity>();
			  act.Errors = errColl;
			  act.RollbackButtonText = rollbackButtontext;
			  act.FirstRowText = firstRowText;
			  act.SecondRowText = secondRowText;
			  act.Start(null);
			}
        }
        /// <summary>
        /// Отображаемый список ошибок
        /// </summary>
        public IErrorCollection Errors
        {
            get { return m_Errors; }
            set { m_Errors = value; }
        }

        /// <summary>
        /// Отображаемый 1-ый ряд сообщения 
        /// </summary>
        public string FirstRowText
        {
			    get { return m_sFirstRowText; }
			    set { m_sFirstRowText = value; }
        }

        /// <summary>
        /// Отображаемый 2-ой ряд сообщения 
        /// </summary>
        public string SecondRowText
        {
			    get { return m_sSecondRowText; }
			    set { m_sSecondRowText = value; }
        }

        /// <summary>
        /// Текст на кнопке "Откатить"
        /// </summary>
        public string RollbackButtonText
        {
            get { return m_sRollbackButtonText; }
            set { m_sRollbackButtonText = value; }
        }

        /// <summary>
        /// Получение визуального представления
        /// </summary>
        protected override IView OnGetView()
        {
            return new RErrorListView();
        }

        /// <summary>
        /// Текст заголовка формы
        /// </summary>
        public string Title
        {
          get { return m_Title; }
          set { m_Title = value; }
        }
        /// <summary>
        /// Получение модели представления
        /// </summary>
        protected override IViewModel OnGetViewModel()
        {
            return new RErrorListViewModel(this);
        }

        /// <summary>
        /// Процедура, выполняемая при запуске активности
        /// </summary>
        protected override void OnStarting(IActivityParameters parameters)
        {
            // The view model is filled only after the base start has created it. If the view model
            // is of another type, nothing is set.
            base.OnStarting(parameters);

            RErrorListViewModel eviewModel = ViewModel as RErrorListViewModel; 
            if (eviewModel != null)
            {
              eviewModel.Errors = Errors;
              eviewModel.Title = Title; 
              eviewModel.RollbackButtonText = RollbackButtonText;
              // An empty or null text hides the matching button or row, as the
              // StartErrorListActivity parameters describe.
              if (string.IsNullOrEmpty(RollbackButtonText))
                eviewModel.RollbackButtonVisibility = Visibility.Collapsed;
              else
                eviewModel.RollbackButtonVisibility = Visibility.Visible; 
              eviewModel.FirstRowText = FirstRowText; 
              if (string.IsNullOrEmpty(FirstRowText))
                eviewModel.FirstRowVisibility = Visibility.Collapsed;
              else
              eviewModel.FirstRowVisibility = Visibility.Visible; 
              eviewModel.SecondRowText = SecondRowText;
              if (string.IsNullOrEmpty(SecondRowText))
                eviewModel.SecondRowVisibility = Visibility.Collapsed;
              else
                eviewModel.SecondRowVisibility = Visibility.Visible; 
            }
        }
    }
}
