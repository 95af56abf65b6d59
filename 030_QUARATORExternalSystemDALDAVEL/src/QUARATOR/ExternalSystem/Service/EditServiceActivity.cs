/*
 * Hosts the service editor: it supplies EditServiceView and builds the view model from the
 * activity parameters and the script's operation documents. OnGetViewModel needs SystemType to be
 * set and at least one operation document. When both are present, it passes the first document's
 * PrimaryObjectID and the system type to EditServiceModel. Otherwise it shows an error, terminates
 * the activity and returns null.
 */
using System;
using QUARATOR.Activity.Core;
using QUARATOR.Activity.TypeManager;
using QUARATOR.Funcs;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using System.Windows;
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core;
using QUARATOR.External_System;

namespace QUARATOR.ExternalSystem.Service
{
    public class EditServiceActivity : RBasePhaseActivity
    {
        private AnyServiceModel serviceModel;

        [ActivityParameter(AlternativeName = "ТипСистемы")]
        private StringWrapper SystemType
        {
            get;
            set;
        }

        [ActivityParameter(AlternativeName = "ТипУзла")]
        private NumberWrapper Owner
        {
            get;
            set;
        }

        private FrameworkElement ContentElement = new FrameworkElement();

        public EditServiceActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        protected override IView OnGetView()
        {
            return new EditServiceView();
        }

        protected override IViewModel OnGetViewModel()
        {
            // When SystemType is null, control falls through to the no-document message below as
            // well, so both messages are shown before Terminate.
            if (SystemType.IsNull)
            {
                REnvironment.Current.ShowExceptionMessage(new Exception("Не установлен параметр тип системы"));
            }
            else
                if (ScriptState.OperationDocuments.Count > 0)
                {
                    // Only the first operation document is used; any others are ignored.
                    return new EditServiceModel(this, ScriptState.OperationDocuments[0].PrimaryObjectID, SystemType.Value);
                    
                }
            
            REnvironment.Current.ShowExceptionMessage(new Exception("Не найден ни один операционный документ"));
            Terminate();
            return null;
        }
    }
}
