/*
 * Phase activity that shows errors passed in as two script string parameters, and ends at once
 * when there is nothing to show. OnStarting builds an RErrorCollection from the Errors and
 * ErrorParams texts and stores it in m_ErrorCollection. The validation form and
 * RShowErrorViewModel are both built from that same collection, so OnStarting has to run before
 * the base asks for the view or view model. With no errors, the script's shared error collection
 * is cleared before the phase terminates.
 */
using QUARATOR.ActionCommands;
using QUARATOR.Activity.Core.Internal;
using QUARATOR.Activity.OperationEngine;
using QUARATOR.Core;
using QUARATOR.Core.GuptaInterop;
using QUARATOR.Common;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Activity.Core
{
    public class RShowErrorsPhaseActivity : RBasePhaseActivity
    {

        private StringWrapper m_Errors = null;
        /// <summary>
        /// Filled by the script engine under its alternative name. It stays null when the script
        /// gives no value, and GetErrorCollection then uses empty text.
        /// </summary>
        [ActivityParameter(AlternativeName = "КодОшибки")]
        public StringWrapper Errors
        {
            get
            {
                return m_Errors;
            }
            set
            {
                m_Errors = value;
            }
        }

        private StringWrapper m_ErrorParams = null;
        /// <summary>
        /// Null when the script supplies no error parameters, which GetErrorCollection treats as an
        /// empty string.
        /// </summary>
        [ActivityParameter(AlternativeName = "ПараметрыОшибки")]
        public StringWrapper ErrorParams
        {
            get
            {
                return m_ErrorParams;
            }
            set
            {
                m_ErrorParams = value;
            }
        }

        private IErrorCollection m_ErrorCollection;

        public RShowErrorsPhaseActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        protected override void OnStarting(IActivityParameters parameters)
        {
            m_ErrorCollection = GetErrorCollection();

            // A null or empty collection means nothing to display, so leftover errors on the
            // script state are cleared and the phase is terminated. base.OnStarting is still
            // called afterwards in both cases.
            if (m_ErrorCollection == null || m_ErrorCollection.Count == 0)
            {
                ScriptState.ErrorCollection.Clear();
                Terminate();
            }
            base.OnStarting(parameters);
        }

        /// <summary>
        /// Missing wrappers become empty strings, so RErrorCollection always gets two non-null
        /// strings to parse.
        /// </summary>
        private IErrorCollection GetErrorCollection()
        {
            string errors = string.Empty;
            string errParams = string.Empty;
            if (Errors != null)
                errors = Errors.Value;
            if (ErrorParams != null)
                errParams = ErrorParams.Value;
            return new RErrorCollection(errors, errParams);
        }

        protected override IView OnGetView()
        {
            // Uses the collection prepared in OnStarting together with the script title; before
            // OnStarting it would be null.
            return new RValidateResultForm(m_ErrorCollection, ScriptState.Title);
        }

        protected override IViewModel OnGetViewModel()
        {
       
            return new RShowErrorViewModel(this, m_ErrorCollection);
        }
    }
}
