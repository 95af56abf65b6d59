/*
 * Activities for the overloader view. OverloaderActivity reads its mode and file names from script
 * parameters, then chooses either the base view for non-interface load or an ROverloaderView. It
 * builds an ROverloaderModel and, in Load mode, queues the model's LoadFromFile once the view
 * receives its data context. AddObjectsToOverloaderActivity lets the user pick an existing
 * overloader from a report grid and adds the primary objects of the script's operation documents
 * to it.
 */
using System;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using QUARATOR.Activity.Core;
using QUARATOR.BankOperation;
using QUARATOR.Business.BankOperation;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.CoreActivities.ReportView;
using QUARATOR.CoreActivities.TextFileView;
using QUARATOR.TypeManager.Overloader;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.SpecialControls.Overloader
{
    

    public class OverloaderActivity : RBasePhaseActivity
    {
        private OverloaderMode _overloaderMode;

        /// <summary>
        /// Maps the numeric Mode parameter to OverloaderMode on every read; for example, Mode 2
        /// gives Load. If the conversion fails, it shows the valid values and falls back to View.
        /// </summary>
        public OverloaderMode OverloaderMode
        {
            get
            {
                int result_mode = ((int)Mode.Value.Value);
                try
                {
                    _overloaderMode = (OverloaderMode)result_mode;
                }
                catch
                {
                    Controls.RMessageBox.RMessageBox.Show("Не правильно  задан параметр Режим"+Environment.NewLine+
                        "корректные заначения:"+ Environment.NewLine+
                        "Edit = 0," + Environment.NewLine +
                        "View = 1," + Environment.NewLine +
                        "Load = 2"+ Environment.NewLine +
                        "NotInterfaseLoad = 3");
                    _overloaderMode = OverloaderMode.View;
                }
                return _overloaderMode;
            }
        }

        #region Назначение свойств Режим, ИмяФайлаДляЗагрузки, ИмяФайлаЛог

        /// <summary>
        /// Режим
        /// </summary>
        [ActivityParameter(AlternativeName = "Режим")]
        public NumberWrapper Mode { get; set; }

        /// <summary>
        /// Имя входного файла для загрузки
        /// </summary>
        [ActivityParameter(AlternativeName = "ИмяФайлаДляЗагрузки")]
        public StringWrapper InputFileName { get; set; }

        /// <summary>
        ///Имя лог-файла
        /// </summary>
        [ActivityParameter(AlternativeName = "ИмяЛогФайла")]
        public StringWrapper LogFileName { get; set; }

        #endregion


        public OverloaderActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// NotInterfaseLoad needs no overloader view, so the base view is used and the Load-mode
        /// handler below is never attached.
        /// </summary>
        protected override IView OnGetView()
        {
            if (OverloaderMode == OverloaderMode.NotInterfaseLoad)
            {
                return base.OnGetView();
            }
            else
            {
                var result = new ROverloaderView();
                result.DataContextChanged += view_DataContextChanged;
                return result;
            }
        }

        /// <summary>
        /// The handler detaches itself, so it acts only on the first data context change. In Load
        /// mode, LoadFromFile is posted with BeginInvoke and runs later on the dispatcher rather
        /// than inside this handler; without an Application nothing is loaded.
        /// </summary>
        private void view_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var view = (sender as ROverloaderView);
            view.DataContextChanged -= view_DataContextChanged;
            if ((OverloaderMode == OverloaderMode.Load)&&(System.Windows.Application.Current != null))
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new ThreadStart(() =>
                                                                           {
                                                                               _model.LoadFromFile();
                                                                           }));
            }
        }

        /// <summary>
        /// The model shared between OnGetViewModel and the Load-mode handler above.
        /// </summary>
        ROverloaderModel _model;
        protected override IViewModel OnGetViewModel()
        {
            // Ends as the primary object ID of the last operation document, or 0 when there are
            // none.
            long for_del_id = 0;
            foreach (IOperationDocument o_d in this.ScriptState.OperationDocuments)
            {
                for_del_id = Convert.ToInt64(((IDraftOperationDocument)o_d).PrimaryObjectID);
            }


            // With no ID, the model gets the input and log file names from the parameters when
            // they are set; otherwise it is built around that ID and the file parameters are not
            // applied.
            if (for_del_id == 0)
            { //обычный режим
                _model = new ROverloaderModel(this) { Mode = OverloaderMode};

                if (InputFileName != null)
                    _model.FileName = InputFileName.Value;
                if (LogFileName != null)
                    _model.LogFileName = LogFileName.Value;
            }
            else
            { //режим для удаления выгрузки
                _model = new ROverloaderModel(this, for_del_id) { Mode = OverloaderMode};
            }
            return _model;
        }
    }

    /// <summary>
    /// Процесс добавления объектов в выгрузку
    /// </summary>
    public class AddObjectsToOverloaderActivity : RBasePhaseActivity
    {
        public AddObjectsToOverloaderActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }
        ROverloaderModel _model = null;

        protected override IView OnGetView()
        {
            return new ROverloaderView();
        }

        protected override void OnStarted()
        {
            base.OnStarted();
        }

        protected override IViewModel OnGetViewModel()
        {
            _model = new ROverloaderModel(this);
            return _model;
        }

        /// <summary>
        /// After start, runs a DataGridActivity in selection mode over the OverloaderList report as
        /// a child of this activity, and blocks by polling every 100 ms until it terminates.
        /// </summary>
        protected override void OnFinallyStarted()
        {
            base.OnFinallyStarted();

            var repActivity = new DataGridActivity(this.ScriptState) { SelectObject = new BoolWrapper(true), IdSelectedObject = new NumberWrapper(), TypeSelectedObject = new NumberWrapper(), ReportName = new StringWrapper("OverloaderList"), FilterBehavior = new NumberWrapper(0), PhaseWindowHeader = new StringWrapper("Выберите нужную выгрузку") };
            repActivity.Start(new ActivityParameters(), this, repActivity.GetType().ToString());
            while (!repActivity.IsTerminated)
            {
                Thread.Sleep(100);
            }
            // A selected ID loads that overloader into the model and adds each operation
            // document's primary object, with AddObject writing any messages into res; non-blank
            // text is shown to the user. With no selection, this activity terminates.
            if (repActivity.IdSelectedObject.Value != null)
            {
                // The selection is unboxed as long and then converted to decimal for the
                // ROverloader ID.
                decimal curId = Convert.ToDecimal((long)repActivity.IdSelectedObject.Value);

                _model.Overloader = new ROverloader { ID = curId };

                _model.Overloader.Load();
                    var res = new StringBuilder();
                    foreach (ROperationDocument opDoc in this.ScriptState.OperationDocuments)
                    {
                        _model.Overloader.AddObject(opDoc.PrimaryObject as QUARATOR.Business.Core.IOverloadedObject,res);
                    }




                if (!string.IsNullOrWhiteSpace(res.ToString()))
                {
                    REnvironment.Current.ShowMessage(res.ToString());
                    return;
                }

            }
            else
            {
                this.Terminate();
            }

        }
    }

}
