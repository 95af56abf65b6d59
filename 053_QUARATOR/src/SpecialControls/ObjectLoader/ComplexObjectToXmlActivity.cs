/*
 * Exports objects to an XML zip archive. When the view model is requested, it fills Selection from
 * the script state's operation documents unless a selection already exists. It then builds
 * ComplexObjectToXmlModel on the UI dispatcher, passing the optional FileName parameter.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.CoreActivities.ProgressBar;
using QUARATOR.ViewModel.Core;
using QUARATOR.SpecialControls.ObjectLoader.QUARATOR.Activity.TypeManager;

namespace QUARATOR.SpecialControls.ObjectLoader
{
    internal class ComplexObjectToXmlActivity : RProgressBarActivity
    {
        [ActivityParameterAttribute(AlternativeName = "ИмяФайла")]
        public StringWrapper FileName { get; set; }


        private List<IBDObjectReference> _selection;
        public List<IBDObjectReference> Selection
        {
            get
            {
                // The list is created on first access, so callers can add objects before the view
                // model is requested.
                if (_selection == null)
                {
                    _selection = new List<IBDObjectReference>();
                }

                return _selection;
            }
        }


        public ComplexObjectToXmlActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        protected override IViewModel OnGetViewModel()
        {
            // Checks the field, not the property, so any earlier access to Selection, even one
            // that added nothing, stops the operation documents from being loaded.
            if (_selection == null)
            {
                foreach (IOperationDocument item in this.ScriptState.OperationDocuments)
                {
                    this.Selection.Add(new CutObject((long)item.PrimaryObjectID, item.PrimaryObjectTypeID));
                }
            }

            ComplexObjectToXmlModel vm = null;

            // The model is built on the UI dispatcher, where its constructor can show a save
            // dialog; the calling thread then polls every 100 ms until the model is assigned.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(()=> {
                string fileName = null;
                if (this.FileName != null)
                {
                    fileName = this.FileName.Value;
                }
                vm = new ComplexObjectToXmlModel(this, this.Selection,fileName);
            }));

            while (vm == null)
            {
                System.Threading.Thread.Sleep(100);
            }

            return vm;
        }
    }
}
