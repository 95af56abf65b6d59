/*
 * View-model base for an operation phase. When the activity is an IPhaseActivity with a script
 * state, the constructor takes that state's title and builds display strings for the current phase
 * and the operation. The script state is also exposed as the protocol, and debug messages are
 * written to it only when it exists. The phase and operation name setters raise change
 * notification.
 */
using System.Linq.Expressions;
using QUARATOR.Activity.Core;
using QUARATOR.Activity.OperationEngine;
using QUARATOR.Business.BankOperation;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Protocol.Core;
using QUARATOR.ViewModel.OperationEngine;

namespace QUARATOR.ViewModel.Core
{
    /// <summary>
    /// Базовый элемент модели представления этапа операции
    /// </summary>
    public class RBasePhaseViewModel : RBaseViewModel, IPhaseViewModel
    {
        private string m_sPhaseName;
        private string m_sOperationName;
        private IScriptState m_ScriptState;

        /// <summary>
        /// Инициализирует экземпляр класса
        /// </summary>
        /// <param name="activity"> Элемент интерфейса работы элемента пользовательского интерфейса</param>
        public RBasePhaseViewModel(IActivity activity)
            : base(activity)
        {
            // With any other activity type m_ScriptState stays null, so ScriptState and Protocol
            // are null and PutDebugMessage does nothing.
            IPhaseActivity phActivity = activity as IPhaseActivity;
            if (phActivity != null)
            {
                m_ScriptState = phActivity.ScriptState;
                if (m_ScriptState != null)
                {
                    this.Title = ScriptState.Title;

                    IBankOperation bankOperation = m_ScriptState.BankOperation;
                    // BankOperation and CurrentPhase are read outside the try block, so a failure
                    // here escapes the constructor instead of being swallowed.
                    IBankPhase currentPhase = bankOperation.CurrentPhase;

                    // The empty catch leaves the names as they were on failure. PhaseName is set
                    // first, so it can be filled while OperationName stays null.
                    try
                    {                        
                        // For example, order number 2 and name "Ввод" give "Этап 2: Ввод".
                        this.PhaseName = string.Format("Этап {0}: {1}", currentPhase.OrderNumber, currentPhase.Name);

                        // For example, ID 15 and a typical operation named "Перевод" give
                        // "Операция: 15, Перевод".
                        this.OperationName = string.Format("Операция: {0}, {1}",
                            System.Convert.ToInt64(bankOperation.ID), bankOperation.TypicalOperation.Name);
                    }
                    catch
                    {
                    }
                }
            }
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
                // The script state itself serves as the protocol, so this is null whenever
                // ScriptState is null.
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
                this.m_sOperationName = value; this.RaisePropertyChanged(() => this.OperationName);
            }

        }
    }
}
