/*
 * Binds a phase parameter to a phase within a typical operation and keeps the parameter's value as
 * a script. The text, the expression, the language and the expression flag all live in one
 * RExecutionScript object. The constructor creates that object before setting defaults through the
 * property setters, which write into it and raise change notifications. The name comes from the
 * bound phase parameter, while the evaluator and the original language are plain stored values.
 */
using QUARATOR.ViewModel.Diagram;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Business.TypeManager
{
    /// <summary>
    /// Операция, содержащая режим измерений
    /// </summary>
    public class RTypicalPhaseParameterInOperation : QUARATOR.Core.ObservableObject, ITypicalPhaseParameterInOperation
    {
        #region Fields

        private ITypicalPhaseInOperation m_TypicalPhaseInOperation;
        private ITypicalPhaseParameter m_TypicalPhaseParameter;
        private RExecutionScript m_ExecutionScript;
        private IValueReturner m_ValueReturner;
        private string m_sOriginalLanguage;

        #endregion //Fields

        #region Constructors

        public RTypicalPhaseParameterInOperation(ITypicalPhaseInOperation typicalPhaseInOperation, ITypicalPhaseParameter typicalPhaseParameter)
        {
            // Both references are set only here and are exposed read-only.
            m_TypicalPhaseInOperation = typicalPhaseInOperation;
            m_TypicalPhaseParameter = typicalPhaseParameter;

            // Created first, because the Language, Expression and IsExpression setters below write
            // straight into it.
            m_ExecutionScript = new RExecutionScript();
            // Defaults are no language, an empty expression and no expression flag, so a new
            // instance reports IsEmpty as true.
            Language = LanguagesOfScript.None;
            Expression = string.Empty;
            IsExpression = false;
            ValueReturner = null;
            OriginalLanguage = string.Empty;
        }

        #endregion //Constructors

        #region ITypicalPhaseParameterInOperation Members

        /// <summary>
        /// Операция, в которую входит данная фаза
        /// </summary>
        public ITypicalPhaseInOperation TypicalPhaseInOperation
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return m_TypicalPhaseInOperation; }
        }

        /// <summary>
        /// Фаза или режим измерения
        /// </summary>
        public ITypicalPhaseParameter TypicalPhaseParameter
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return m_TypicalPhaseParameter; }
        }

        #endregion

        #region IPhaseCondition Members

        /// <summary>
        /// Имя условия
        /// </summary>
        public string Name
        {
            // Read from the bound parameter on each call, so a renamed parameter shows its new
            // name here.
            [System.Diagnostics.DebuggerStepThrough]
            get { return TypicalPhaseParameter.Name; }
        }

        /// <summary>
        /// Текст исходного условия
        /// </summary>
        public string ExecutionScript
        {
            get { return m_ExecutionScript.OriginalScript; }
            // Unlike the other script members, this setter is public.
            set
            {
                m_ExecutionScript.OriginalScript = value;
                NotifyPropertyChanged(() => ExecutionScript);
                // Expression, IsExpression and Language are notified too, since all three are read
                // from the same script object whose text just changed.
                NotifyPropertyChanged(() => Expression);
                NotifyPropertyChanged(() => IsExpression);
                NotifyPropertyChanged(() => Language);
            }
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
            // True when the expression is null or empty, whatever the script text holds.
            [System.Diagnostics.DebuggerStepThrough]
            get { return string.IsNullOrEmpty(Expression); }
        }

        /// <summary>
        /// Язык, на котором написано условие
        /// </summary>
        public LanguagesOfScript Language
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return m_ExecutionScript.Language; }

            [System.Diagnostics.DebuggerStepThrough]
            internal set
            {
                m_ExecutionScript.Language = value;
                NotifyPropertyChanged(() => Language);
            }
        }

        /// <summary>
        /// Изначальный язык, на котором написано условие
        /// </summary>
        public string OriginalLanguage
        {
            // A free text value kept apart from the Language enumeration, with no change
            // notification.
            [System.Diagnostics.DebuggerStepThrough]
            get { return m_sOriginalLanguage; }

            [System.Diagnostics.DebuggerStepThrough]
            set { m_sOriginalLanguage = value; }
        }

        /// <summary>
        /// Условие является точным выражением или исполняемым кодом
        /// </summary>
        public bool IsExpression
        {
            // Kept in the script object, so it is held together with the text and the expression.
            [System.Diagnostics.DebuggerStepThrough]
            get { return m_ExecutionScript.IsExpression; }
            [System.Diagnostics.DebuggerStepThrough]
            internal set
            {
                m_ExecutionScript.IsExpression = value;
                NotifyPropertyChanged(() => IsExpression);
            }
        }

        /// <summary>
        /// Вычислитель, возвращающий значение выражения
        /// </summary>
        public IValueReturner ValueReturner
        {
            // Starts null, and setting it raises no notification.
            [System.Diagnostics.DebuggerStepThrough]
            get { return m_ValueReturner; }

            [System.Diagnostics.DebuggerStepThrough]
            set { m_ValueReturner = value; }
        }

        #endregion
    }
}
