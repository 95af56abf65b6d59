/*
 * Wraps delegates as a WPF ICommand: an action to run, an optional test for whether it may run,
 * and an optional test for a checked state. CanExecuteChanged is routed to
 * CommandManager.RequerySuggested, so WPF re-queries on its own schedule or when
 * RaiseCanExecuteChanged forces it. Each CanExecute call also recomputes IsChecked, and Execute
 * runs the action only after CanExecute passes.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace QUARATOR.Core
{
    public partial class RDelegateCommand : ObservableObject, ICommand
    {        
        private Action<object> m_Execute;
        private Func<object, bool> m_CanExecute;
        private Func<object, bool> m_IsChecked;
        private String m_Caption;
                
        /// <summary>
        /// RequerySuggested holds its handlers only weakly, so a subscriber must keep its own
        /// reference to the handler for it to stay attached.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void RaiseCanExecuteChanged()
        {
            // InvalidateRequerySuggested is called directly on the UI thread. From any other
            // thread the method posts itself to the dispatcher and returns at once, so the requery
            // happens later.
            if (System.Windows.Application.Current.CheckAccess())
                CommandManager.InvalidateRequerySuggested();
            else
            {
                Action actCanExecChanged = () => RaiseCanExecuteChanged();
                System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, actCanExecChanged);
            }
        }

        public RDelegateCommand()
            : this((Action)null)
        {
        }

        public RDelegateCommand(Action execute)
            : this(execute, (Func<bool>)null)
        {
        }

        public RDelegateCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        public RDelegateCommand(Action<object> execute, Func<object, bool> canExecute)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");

            m_Execute = execute; 
            m_CanExecute = canExecute;
        }

        public RDelegateCommand(Action<object> execute, Func<object, bool> canExecute, Func<object, bool> isChecked)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");

            m_Execute = execute;
            m_CanExecute = canExecute;
            m_IsChecked = isChecked;
        }
        
        public bool IsChecked
        {
            get;
            set;
        }

        public bool CanExecute(object parameter)
        {
            bool bCommandAllowed = m_CanExecute == null ? true : m_CanExecute(parameter);
            bool bWasChecked = IsChecked;
            // IsChecked is overwritten on every query, so a value assigned directly lasts only
            // until the next CanExecute; with no isChecked delegate it becomes false.
            IsChecked = m_IsChecked == null ? false : m_IsChecked(parameter);

            // The change is announced only when the command is allowed: if IsChecked flips from
            // false to true while canExecute returns false, no PropertyChanged is raised.
            if (bCommandAllowed)
            {
                if (bWasChecked != IsChecked)
                    this.RaisePropertyChanged(() => IsChecked);
            }

            return bCommandAllowed;            
        }

        public void Execute(object parameter)
        {
            // Rechecking here also refreshes IsChecked, and a refused command throws rather than
            // doing nothing.
            if (!CanExecute(parameter))
                throw new InvalidOperationException("The command cannot be executed because the canExecute action returned false.");

            m_Execute(parameter);
        }

        /// <summary>
        /// Получить изменить наименование данной команды
        /// </summary>
        public string Text
        { 
            get { return m_Caption; }
            set 
            { 
                m_Caption = value;
                this.RaisePropertyChanged(() => Text);
            }        
        }
    }
}
