using System;
using QUARATOR.Core.OperationEngine;
using QUARATOR.CoreActivities.ProgressBar;
using System.Windows;
using QUARATOR.Activity.TypeManager;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using Microsoft.Win32;
using QUARATOR.View.Core;
using QUARATOR.Common;
using System.Windows.Threading;
using QUARATOR.TypeManager;
using QUARATOR.Business.BankOperation;

namespace QUARATOR.Activity.TypeManager
{
    /// <summary>
    /// Основная активити для LoadConditionTreeFromXml
    /// </summary>
    class LoadConditionTreeFromXmlActivity : RProgressBarActivity
    {
        /// <summary>
        /// обработчик активити.
        /// </summary>
        /// <param name="ScriptState">Состояние, в котором работает скрипт.</param>
        public LoadConditionTreeFromXmlActivity(IScriptState ScriptState)
            : base(ScriptState)
        { }

        /// <summary>
        /// Возвращает модель для заполнения диалога.
        /// </summary>
        /// <returns>Объект модели, унаследованный от <see cref="IViewModel"/>.</returns>
        protected override IViewModel OnGetViewModel()
        {
            IViewModel res = null;
            // The model shows file dialogs in its constructor, so it is built on the UI thread.
            System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                res = new LoadConditionTreeFromXmlModel(this);
            }));


            return res;
        }
    }
}
