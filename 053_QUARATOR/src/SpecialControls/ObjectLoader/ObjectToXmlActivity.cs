/*
 * Builds the view model for exporting selected objects to XML, using the file name parameter when
 * it is given. If no selection was set beforehand, the selection is filled from the script's
 * operation documents. The model is then created on the UI dispatcher while the calling thread
 * waits for it.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Core;
using QUARATOR.CoreActivities.ProgressBar;
using QUARATOR.Core;
using QUARATOR.View.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.BankOperation;
using System.Windows.Threading;
using System.Threading;
using System.Windows;

namespace QUARATOR.SpecialControls.ObjectLoader
{
	class ObjectToXmlActivity : RProgressBarActivity
	{

		private List<IBDObjectReference> _selection;

		[ActivityParameter(AlternativeName = "ИмяФайла")]
		public StringWrapper FileName { get; set; }



		public List<IBDObjectReference> Selection
		{
			get
			{
				if (_selection == null)
					_selection = new List<IBDObjectReference>();
				return _selection;
			}
		}

		public ObjectToXmlActivity(IScriptState scriptState)
			: base(scriptState)
		{

		}

		protected override IViewModel OnGetViewModel()
		{
			if (this._selection == null)
			{
				foreach (var item in this.ScriptState.OperationDocuments)
				{
					// Each document contributes its primary object ID and its type ID, both cast
					// to long.
					Selection.Add(new CutObject((long)item.PrimaryObjectID, (long)item.PrimaryObjectTypeID));
				}
			}

			QUARATOR.Activity.TypeManager.ObjectToXmlModel task = null;
			System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
			{
				string fname = null;
				if (this.FileName != null)
					fname = this.FileName.Value;


				task = new QUARATOR.Activity.TypeManager.ObjectToXmlModel(this, this.Selection, fname, null);

			}));

			// Polls every 100 ms until the dispatcher callback has assigned task.
			while (task == null)
				Thread.Sleep(100);
			return task;

		}

	}
}
