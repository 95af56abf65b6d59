/*
 * Runs the object export as a progress-bar activity. The view is SaveObiectToFileView, and the
 * view model is a SaveObjectsToFileModel built from the script state's operation documents. Each
 * document becomes an "id:type" pair, and the pairs are joined with '¤'.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.CoreActivities.ProgressBar;
using Microsoft.Win32;
using System.Windows.Forms;

namespace QUARATOR.Activity.TypeManager
{
	public class SaveObjctsXmlActivity : RProgressBarActivity
	{
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState"></param>
        public SaveObjctsXmlActivity(IScriptState scriptState) : base(scriptState) { }
        /// <summary>
        /// Преопределяем представление, будет стандартное представление для окна активности
        /// </summary>
        /// <returns></returns>
        protected override View.Core.IView OnGetView()
        {
            return new QUARATOR.TypeManager.OperationInXML.Save.SaveObiectToFileView();
        }
        /// <summary>
        /// Получаем ViewModel;
        /// </summary>
        /// <returns></returns>
        protected override IViewModel OnGetViewModel()
        {
            IViewModel resModel = null;
            
            // The model is built on the UI dispatcher. For example, documents (10, 5) and (7, 3)
            // give "10:5¤7:3".
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action
                    (
                            () =>
                            {
                                StringBuilder sb = new StringBuilder();
                                bool isFirst = true;
                                foreach (var item in ScriptState.OperationDocuments)
                                {
                                    if (!isFirst)
                                        sb.Append('¤');
                                    sb.Append(item.PrimaryObjectID + ":" + item.PrimaryObjectTypeID);
                                    isFirst = false;
                                }
                                // With no documents an error is recorded and the activity is
                                // terminated, but a model with an empty list is still created so
                                // that the wait below ends.
                                if (sb.Length == 0)
                                {
                                    ScriptState.AddError("ERROR_PARAMS", "Не выбрано ни одного объекта");
                                    Terminate();
                                }
                                resModel = new QUARATOR.TypeManager.OperationInXML.Save.SaveObjectsToFileModel(this, sb.ToString(), false);

                            }
                   ));
            // The calling thread polls every 100 ms until the dispatcher has set resModel.
            while (resModel == null)
                System.Threading.Thread.Sleep(100);
            return resModel;
        }
    }
}
