using System;

namespace QUARATOR.Core
{
    public partial class RDelegateCommand
    {
        /// <summary>
        /// Команда без параметра: execute и canExecute вызываются без аргумента команды
        /// </summary>
        public RDelegateCommand(Action execute, Func<bool> canExecute)
            : this(execute == null ? (Action<object>)null : p => execute(),
                   canExecute == null ? (Func<object, bool>)null : p => canExecute())
        {
        }
    }
}
