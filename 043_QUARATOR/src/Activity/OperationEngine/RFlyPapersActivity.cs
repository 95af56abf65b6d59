using System.Windows;
using System.Windows.Controls;
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;

namespace QUARATOR.Activity.OperationEngine
{
    /// <summary>
    /// Действие Заглушка - "Летящие бумажки"
    /// </summary>
    internal class RFlyPapersActivity :
        RBaseVisualActivity
    {
        #region << Private and protected >>

        private StringWrapper m_PhaseDescription;
        private StringWrapper m_OperationDescription;
        private StringWrapper m_Title;

        private IScriptState m_ScriptState;

        #endregion

        /// <summary>
        /// Инициализирует новый экземпляр класса RFlyPapersActivity
        /// </summary>
        /// <param name="scriptState">Состояние сеанса скрипта</param>
        public RFlyPapersActivity(IScriptState scriptState)
        {
            this.m_ScriptState = scriptState;
        }

        /// <summary>
        /// Выполняется ли скрипт в режиме отката
        /// </summary>
        public bool IsRollback
        {
            get
            {
                // Read on every access, so the view choice follows the script state at the moment
                // OnGetView runs.
                return m_ScriptState.Rollback;
            }
        }

        /// <summary>
        /// Представление активности
        /// </summary>
        /// <returns>Представление</returns>
        protected override QUARATOR.View.Core.IView OnGetView()
        {
            // Three outcomes: the base view when the interface is hidden, otherwise a rollback
            // view or a normal view.
            IView view = null;
            //если скрыть интерфейс, то будет использоваться представление по умолчанию
            if (m_ScriptState.IsHideUserInterface)
            {
                view = base.OnGetView();
            }
            else
            {
                //в случае отката используется другое отображение
                // иначе используется единое отображение
                if (IsRollback == true)
                {
                    view = new QUARATOR.View.OperationEngine.RollbackFlyPapersView();
                }
                else
                {
                    view = new QUARATOR.View.OperationEngine.FlyPapersView();
                }
            }
            return view;
        }

        /// <summary>
        /// Заголовок окна. Необязательный параметр
        /// </summary>
        [ActivityParameter(AlternativeName = "ЗаголовокОкна")]
        public StringWrapper Title
        {
            get
            {
                return m_Title;
            }
            set
            {
                m_Title = value;
            }
        }

        /// <summary>
        /// Текст описания этапа операции. Необязательный параметр
        /// </summary>
        [ActivityParameter(AlternativeName = "ОписаниеЭтапа")]
        public StringWrapper PhaseDescription
        {
            get
            {
                return this.m_PhaseDescription;
            }
            set
            {
                this.m_PhaseDescription = value;
            }
        }

        /// <summary>
        /// Текст описания операции. Необязательный параметр
        /// </summary>
        [ActivityParameter(AlternativeName = "ОписаниеОперации")]
        public StringWrapper OperationDescription
        {
            get
            {
                return this.m_OperationDescription;
            }
            set
            {
                this.m_OperationDescription = value;
            }
        }

        #region << Methods >>

        /// <summary>
        /// Получить Описание этапа
        /// </summary>
        /// <returns>Описание этапа</returns>
        private string GetPhaseDescription()
        {
            // Each getter turns a null wrapper or a null value into an empty string, so callers
            // need no null checks.
            string emptyStr = string.Empty;
            if (this.PhaseDescription != null && this.PhaseDescription.Value != null)
            {
                emptyStr = this.PhaseDescription.Value;
            }
            return emptyStr;
        }

        /// <summary>
        /// Получить описание операции
        /// </summary>
        /// <returns>Описание операции</returns>
        private string GetOperationDescription()
        {
            string emptyStr = string.Empty;
            if (this.OperationDescription != null && this.OperationDescription.Value != null)
            {
                emptyStr = this.OperationDescription.Value;
            }
            return emptyStr;
        }

        /// <summary>
        /// Получить заголовок окна
        /// </summary>
        /// <returns>Заголовок окна</returns>
        private string GetTitle()
        {
            string emptyStr = string.Empty;
            if (this.Title != null && this.Title.Value != null)
            {
                emptyStr = this.Title.Value;
            }
            return emptyStr;
        }

        #endregion << Methods >>

        /// <summary>
        /// Позволяет ли данная активность терминировать(завершать, выполнять в ней метод Terminate) при вызове метода TerminateChildActivity
        /// </summary>
        /// <param name="activity">активность</param>
        /// <returns>Всегда true</returns>
        protected override bool CanTerminateOnTerminateChildActivity(IActivity activity)
        {
            // A parent's TerminateChildActivity may stop this waiting screen at any moment.
            return true;
        }

        /// <summary>
        /// Получить модель отображения активности
        /// </summary>
        /// <returns>Модель отображения активности</returns>
        protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
        {
            // A view model value is set only when the text is non-empty, so empty parameters leave
            // the view model's defaults in place.
            QUARATOR.ViewModel.OperationEngine.RFlyPapersViewModel viewModel = new QUARATOR.ViewModel.OperationEngine.RFlyPapersViewModel(this);
            string str = this.GetPhaseDescription();
            if (!string.IsNullOrEmpty(str))
            {
                viewModel.PhaseName = str;
            }
            str = this.GetOperationDescription();
            if (!string.IsNullOrEmpty(str))
            {
                viewModel.OperationName = str;
            }
            str = this.GetTitle();
            if (!string.IsNullOrEmpty(str))
            {
                viewModel.Title = str;
            }
            return viewModel;
        }
    }
}
