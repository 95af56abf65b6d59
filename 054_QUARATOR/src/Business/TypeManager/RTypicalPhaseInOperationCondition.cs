/*
 * Holds a phase start condition inside a typical operation by wrapping an RExecutionScript. The
 * condition text, the expression and the script language are all read from and written to that one
 * script object. Changing the text raises change notifications for the text, the expression and
 * the language together. OriginalLanguage and ValueReturner are plain stored values with no
 * notification.
 */
using QUARATOR.ViewModel.Diagram;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Business.TypeManager
{
    /// <summary>
    /// Условие запуска фазы в рамках типовой операции
    /// </summary>
    public class RTypicalPhaseInOperationCondition : QUARATOR.Core.ObservableObject
    {
        #region Fields

        /// <summary>
        /// Null when the object is built through the internal constructor.
        /// </summary>
        private RTypicalPhaseInOperation m_TypicalPhaseInOperation;
        private RExecutionScript m_ExecutionScript;
        private IValueReturner m_ValueReturner;
        private string m_sOriginalLanguage;

        #endregion //Fields

        #region Constructors

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="typicalPhaseInOperation">Операция в рамках которой используется данное условие</param>
        /// <param name="originalCondition">Исходный текст условия</param>
        public RTypicalPhaseInOperationCondition(RTypicalPhaseInOperation typicalPhaseInOperation, string originalCondition)
            : this(originalCondition)
        {
            // Runs after the chained constructor, which has already set the text on a script
            // object; that object is then replaced by one constructed directly from the same
            // condition text.
            m_TypicalPhaseInOperation = typicalPhaseInOperation;
            m_ExecutionScript = new RExecutionScript(originalCondition);
        }

        /// <summary>
        /// Leaves the phase reference null; only the script, the evaluator and the original
        /// language are set.
        /// </summary>
        internal RTypicalPhaseInOperationCondition(string originalCondition)
        {
            // The script object must exist before the ExecutionScript setter below writes into it.
            m_ExecutionScript = new RExecutionScript();
            ValueReturner = null;
            OriginalLanguage = string.Empty;
            ExecutionScript = originalCondition;
        }

        #endregion //Constructors

        #region Properties

        /// <summary>
        /// Операция в рамках которой используется данное условие
        /// </summary>
        public RTypicalPhaseInOperation TypicalPhaseInOperation
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return m_TypicalPhaseInOperation; }
        }

        /// <summary>
        /// Текст исходного условия
        /// </summary>
        public string ExecutionScript
        {
            get { return m_ExecutionScript.OriginalScript; }
            [System.Diagnostics.DebuggerStepThrough]
            internal set
            {
                // Expression and Language are notified as well, because both are read from the
                // same script object whose original text just changed.
                m_ExecutionScript.OriginalScript = value;
                NotifyPropertyChanged(() => ExecutionScript);
                NotifyPropertyChanged(() => Expression);
                NotifyPropertyChanged(() => Language);
            }
        }

        /// <summary>
        /// Изначальный язык, на котором написано условие
        /// </summary>
        public string OriginalLanguage
        {
            // A free text value kept apart from the Language enumeration; setting it raises no
            // notification.
            [System.Diagnostics.DebuggerStepThrough]
            get { return m_sOriginalLanguage; }
            [System.Diagnostics.DebuggerStepThrough]
            set { m_sOriginalLanguage = value; }
        }

        /// <summary>
        /// Выражение условия
        /// </summary>
        public string Expression
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return m_ExecutionScript.MethodName; }
            [System.Diagnostics.DebuggerStepThrough]
            internal set
            {
                m_ExecutionScript.MethodName = value;
                NotifyPropertyChanged(() => Expression);
            }
        }

        /// <summary>
        /// Пустое условие
        /// </summary>
        public bool IsEmpty
        {
            // Depends on the expression (the script's method name), not on the original text, so a
            // condition with text but no expression still counts as empty.
            [System.Diagnostics.DebuggerStepThrough]
            get { return string.IsNullOrEmpty(Expression); }
        }

        /// <summary>
        /// Язык, на котором написано условие
        /// </summary>
        public LanguagesOfScript Language
        {
            get { return m_ExecutionScript.Language; }
            [System.Diagnostics.DebuggerStepThrough]
            internal set
            {
                m_ExecutionScript.Language = value;
                NotifyPropertyChanged(() => Language);
            }
        }

        /// <summary>
        /// Вычислитель, возвращающий значение выражения
        /// </summary>
        public IValueReturner ValueReturner
        {
            // Starts null, and setting it raises no notification, so bound views are not told of a
            // new evaluator.
            [System.Diagnostics.DebuggerStepThrough]
            get { return m_ValueReturner; }
            [System.Diagnostics.DebuggerStepThrough]
            set { m_ValueReturner = value; }
        }

        #endregion
    }
}
