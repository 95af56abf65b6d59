using System.ComponentModel;
using QUARATOR.Business.BankOperation;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Protocol.Core;
using QUARATOR.Activity.OperationEngine;
using QUARATOR.ViewModel.OperationEngine;
using System.Linq.Expressions;

namespace QUARATOR.ViewModel.Core
{
    /// <summary>
    /// Базовый элемент редактируемой модели представления этапа операции
    /// </summary>
    public class RBaseEditablePhaseViewModel : RBaseEditableViewModel, IPhaseViewModel
    {
        private string m_sPhaseName;
        private string m_sOperationName;
        private IScriptState m_ScriptState;

        /// <summary>
        /// Инициализирует экземпляр класса
        /// </summary>
        /// <param name="activity"> Элемент интерфейса работы элемента пользовательского интерфейса</param>
        public RBaseEditablePhaseViewModel(IActivity activity)
            : base(activity)
        {
            IPhaseActivity phActivity = activity as IPhaseActivity;
            if (phActivity != null)
            {
                // This is assigned after the base constructor, so anything the base constructor
                // does with errors uses the local fallback collection.
                m_ScriptState = phActivity.ScriptState;
            }
            if (ScriptState != null)
            {
                // From here on ErrorCollection resolves to the script state's collection, so
                // USER_CANCEL is recorded there as the default outcome until a save clears it.
                ErrorCollection.Add(RError.USER_CANCEL);
                this.Title = ScriptState.Title;
            }
        }

        /// <summary>
        /// Обработчик запроса события PropertyChanged
        /// </summary>
        /// <param name="args"> Аргументы события</param>
        /// <param name="async"> Запуск асинхронно или нет</param>
        protected sealed override void VirtNotifyPropertyChangedInternal(PropertyChangedEventArgs args, bool async)
        {
            base.VirtNotifyPropertyChangedInternal(args, async);
            // The comparison ignores case. Changes to Changed, IsObjectNeedToSave and NeedToSave
            // do not refresh Ok, and every other property does.
            if ((string.Compare(args.PropertyName, "Changed", true) != 0) &&
                (string.Compare(args.PropertyName, "IsObjectNeedToSave", true) != 0) &&
                (string.Compare(args.PropertyName, "NeedToSave", true) != 0))
            {
                this.ValidateOkCommand();
            }
        }

        /// <summary>
        /// Метод запроса состояния работы сценария
        /// </summary>
        /// <returns>Состояние работы сценария</returns>
        protected sealed override IScriptState GetScriptState()
        {
            // Sealed so that the save transaction always uses this screen's script state.
            return ScriptState;
        }

        /// <summary>
        /// Свойство. Состояние работы сценария
        /// </summary>
        public IScriptState ScriptState
        {
            get
            {
                return m_ScriptState;
            }
        }

        /// <summary>
        /// Свойство. Протокол
        /// </summary>
        public IProtocol Protocol
        {
            get
            {
                return ScriptState;
            }
        }

        /// <summary>
        /// Метод записи сообщения в протокол, только в случае, если включен режим 
        /// DebugMode
        /// </summary>
        /// <param name="message"> Строковое сообщение</param>
        protected void PutDebugMessage(string message)
        {
            IProtocol protocol = this.Protocol;
            if (protocol != null)
            {
                protocol.PutDebugMessage(message);
            }
        }

        /// <summary>
        /// Обработчик запроса интерфейса для работы с коллекцией ошибок или предупреждений 
        /// объекта
        /// </summary>
        /// <returns> Интерфейс для работы с коллекцией ошибок или предупреждений объекта</returns>
        protected sealed override IErrorCollection OnGetErrorCollection()
        {
            // Errors live in the script state's collection when there is one. Otherwise they fall
            // back to the per-instance collection.
            IErrorCollection errCollection = null;
            if (ScriptState != null)
            {
                errCollection = ScriptState.ErrorCollection;
            }

            if (errCollection == null)
            {
                errCollection = base.OnGetErrorCollection();
            }
            return errCollection;
        }

        /// <summary>
        /// The phase shows its object read-only: in view or delete mode nothing is edited.
        /// </summary>
        public bool IsReadOnlyMode
        {
            get { return !IsCanEditObject; }
        }

        /// <summary>
        /// Свойство. Название этапа
        /// </summary>
        public string PhaseName
        {
            get
            {
                return this.m_sPhaseName;
            }
            set
            {
                this.m_sPhaseName = value;
                this.RaisePropertyChanged(() => this.PhaseName);
            }
        }

        /// <summary>
        /// Свойство. Название операции
        /// </summary>
        public string OperationName
        {
            get
            {
                return this.m_sOperationName;
            }
            set
            {
                this.m_sOperationName = value;
                this.RaisePropertyChanged(() => this.OperationName);
            }
        }
    }
}
