/*
 * Configures the loading step from script parameters and passes them to an RLoaderModel. The mode
 * decides the flow. For NotInterfaseLoad the base view is kept, and the model saves the objects
 * and ends the step as soon as it is built. Other modes show the XML loader control.
 */
using System;
using System.Collections.Generic;

using QUARATOR.Activity.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.SpecialControls.Overloader
{
	public class LoaderActivity : QUARATOR.Activity.Core.RBasePhaseActivity
	{
		private QUARATOR.TypeManager.Overloader.OverloaderMode _overloaderMode;

		public QUARATOR.TypeManager.Overloader.OverloaderMode OverloaderMode
		{
			get
			{
				// The number is converted each time the property is read. If conversion fails, the
				// user is shown the valid values and View is used.
				int mode = ((int)this.Mode.Value.Value);
				try
				{
					_overloaderMode = (QUARATOR.TypeManager.Overloader.OverloaderMode)mode;
				}
				catch
				{
					QUARATOR.Controls.RMessageBox.RMessageBox.Show("Неправильно задан параметр Режим" + Environment.NewLine + "корректные заначения:" + Environment.NewLine + "Edit = 0,"
                + Environment.NewLine + "View = 1," + Environment.NewLine + "Load = 2"
                + Environment.NewLine + "NotInterfaseLoad = 3");
					_overloaderMode = QUARATOR.TypeManager.Overloader.OverloaderMode.View;
				}
				return _overloaderMode;
			}
		}


		[ActivityParameter(AlternativeName = "Режим")]
		public QUARATOR.Core.NumberWrapper Mode { get; set; }

		[ActivityParameter(AlternativeName = "ИмяДиректорииИзКоторойЗагружать")]
		public QUARATOR.Core.StringWrapper InputDirectoryOrFileName { get; set; }

		[ActivityParameter(AlternativeName = "ИмяЛогФайла")]
		public QUARATOR.Core.StringWrapper LogFileName { get; set; }

		[ActivityParameter(AlternativeName = "КомитПоКаждомуОбъекту")]
		public QUARATOR.Core.BoolWrapper CommintOnEveryObject { get; set; }

		[ActivityParameter(AlternativeName = "ИзначальноУстановитьФлагНеЗагружать")]
		public QUARATOR.Core.BoolWrapper SetFlagNotLoadForEachObject { get; set; }

		public LoaderActivity(IScriptState scriptState)
			: base(scriptState)
		{
		}

		///<summary>
		/// инициализирует интерфейc представления для плагина
		///</summary>
		protected override QUARATOR.View.Core.IView OnGetView()
		{
			if (this.OverloaderMode == QUARATOR.TypeManager.Overloader.OverloaderMode.NotInterfaseLoad)
				return base.OnGetView();
			// Other modes wrap the loader control in an RContentControl, which becomes the step's
			// view.
			QUARATOR.View.Core.RContentControl result = new QUARATOR.View.Core.RContentControl();
			QUARATOR.SpecialControls.ObjectLoader.LoadObjectsFromXmlView loader = new ObjectLoader.LoadObjectsFromXmlView();
			result.Content = loader;
			return result;
		}

		RLoaderModel _model;

		protected override IViewModel OnGetViewModel()
		{
			_model = new RLoaderModel(this);

			_model.Mode = this.OverloaderMode;
			if (InputDirectoryOrFileName != null)
				_model.DirectoryOrFileName = InputDirectoryOrFileName.Value;
			if (this.LogFileName != null)
				_model.LogFileName = LogFileName.Value;

			// A missing or null parameter means a commit after every object (true). The not-load
			// flag on the next line defaults to false.
			_model.CommitOnEveryObject = this.CommintOnEveryObject != null && !this.CommintOnEveryObject.IsNull ? CommintOnEveryObject.Value.Value : true;
			_model.SetFlagNotLoadForEachObject = this.SetFlagNotLoadForEachObject != null && !this.SetFlagNotLoadForEachObject.IsNull ? SetFlagNotLoadForEachObject.Value.Value : false;
			// In this mode the objects are saved and the step is terminated while the view model
			// is still being built.
			if (this.OverloaderMode == TypeManager.Overloader.OverloaderMode.NotInterfaseLoad)
			{
				_model.SaveObjects();
				Terminate();
			}
			return _model;
		}

		protected override void OnStarted()
		{
			base.OnStarted();
		}

		protected override void OnTerminating()
		{
			(this.ScriptState.ErrorCollection as Common.RErrorCollection).Remove(Common.RError.USER_CANCEL);
			base.OnTerminating();
		}
	}
}
