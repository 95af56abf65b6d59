/*
 * Starts the export of condition trees to XML. If nothing has read or filled Selection beforehand,
 * it is built from the PrimaryObjectID of each operation document in the script state. The export
 * model then gets that list and is created on the UI dispatcher.
 */
using System;
using System.Collections.Generic;
using QUARATOR.CoreActivities.ProgressBar;
using QUARATOR.View.Core;
using QUARATOR.Activity.Core;
using QUARATOR.TypeManager;
using System.Windows;
using QUARATOR.ViewModel.Core;
using System.Windows.Threading;
using QUARATOR.Common;
using QUARATOR.TypeManager.ConditionTree;
using QUARATOR.TypeManager.ConditionTree.Service;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.BankOperation;

namespace QUARATOR.TypeManager.ConditionTree
{
    class ConditionTreeActivity : RProgressBarActivity
    {
        /// <summary>
        /// Created on first access; null means Selection has never been read or filled.
        /// </summary>
        private List<decimal> _selection;
        /// <summary>
        /// Выделенные элементы
        /// </summary>
        public List<decimal> Selection
        {
            get
            {
                if (_selection == null)
                {
                    _selection = new List<decimal>();
                }
                return _selection;
            }
        }

        /// <summary>
        /// обработчик активити.
        /// </summary>
        /// <param name="scriptState">Состояние, в котором работает скрипт.</param>
        public ConditionTreeActivity(IScriptState scriptState)
            : base(scriptState)
        { }

        /// <summary>
        /// Возвращает модель для заполнения диалога.
        /// </summary>
        /// <returns>Объект модели, унаследованный от <see cref="IViewModel"/>.</returns>
        protected override IViewModel OnGetViewModel()
        {
            // Checks the field rather than the property: once Selection has been touched, even if
            // it was left empty, the operation documents are not read.
            if (_selection == null)
            {
                foreach (IDraftOperationDocument op in this.ScriptState.OperationDocuments)
                {
                    Selection.Add( op.PrimaryObjectID );
                }
            }
            IViewModel res = null;
            // Created on the dispatcher because the model's constructor opens dialogs.
            System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                res = new ConditionTreeToXmlModel(this, Selection);
            }));


            return res;
        }
    }
}
