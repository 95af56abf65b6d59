/*
 * Runs the address reference book editing dialog. OnGetView and OnGetViewModel supply the view and
 * its view model. OnStarting checks the operation documents and the WorkRegime parameter, then
 * sets the view model's IsCreateNew and IsEditable flags before calling the base start. A wrapper
 * with no value defaults to regime 0. Regimes 0, 1 and 2 mean view, edit and create, and create
 * also passes NewObjectType on as the new element type. Problems are added as errors to the script
 * state and the activity is terminated.
 */
using QUARATOR.Core.Presentation;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Activity.Core;
using QUARATOR.Activity.Core.Framework;
using QUARATOR.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.Address.ReferenceBooks;
using QUARATOR.Interfaces.References;
using QUARATOR.Interfaces;
using QUARATOR.Address.DALDAVEL.Presentation;
using QUARATOR.Address.DALDAVEL.Applications.ViewModels;
using QUARATOR.Common;

namespace QUARATOR.Address.DALDAVEL.Applications.Activities
{
	/// <summary>
	/// Интерактивный процесс представления данных справочника адресов на РедактируемомСписке
	/// </summary>
	public class RAddressReferenceBookActivity : RBasePhaseActivity
	{
        public RAddressReferenceBookActivity(IScriptState scriptState) : base(scriptState) { }

        protected override IView OnGetView()
        {
            return new RAddressReferenceBookView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new RAddressReferenceBookViewModel(this);
        }

		/// <summary>
		/// Regime 0 is read-only, 1 edits and 2 creates. Any other value leaves both view model
		/// flags unchanged.
		/// </summary>
		[ActivityParameter(AlternativeName = "РежимРаботы")]
        public NumberWrapper WorkRegime { get; set; }

		[ActivityParameter(AlternativeName = "ИдентификаторТипаНовогоЭлемента")]
        public NumberWrapper NewObjectType { get; set; }

        protected override void OnStarting(IActivityParameters activityParameters)
        {
			// Only a wrapper that exists but holds no value gets the default. A missing wrapper is
			// caught by the null check further down.
			if (WorkRegime != null && WorkRegime.Value == null)
				WorkRegime.Value = 0; // установка рабочего режима

			// Having no operation document is allowed only in regime 2. For example, regime 0 with
			// zero documents adds VBS04 with the operation id. A null wrapper also passes this
			// test, because the null-conditional comparison yields true.
			if (ScriptState.OperationDocuments.Count == 0 && WorkRegime?.Value != 2m)
			{
				ScriptState.AddError("VBS04", ScriptState.OPID.ToString());
				Terminate();
			}

			// More than one operation document is reported under its own error code, whatever the
			// regime.
			if (ScriptState.OperationDocuments.Count > 1)
			{
				ScriptState.AddError("OPERDOC004", ScriptState.OPID.ToString());
				Terminate();
			}

            // Returns before the regime switch, which reads WorkRegime.Value directly.
            if (WorkRegime == null)
            {
                ScriptState.AddError("ERROR_PARAMS", "РежимРаботы");
                Terminate();
                return;
            }


            // Режим просмотра
			if (WorkRegime.Value == 0m)
			{
                ((RAddressReferenceBookViewModel)this.ViewModel).IsCreateNew = false;
                ((RAddressReferenceBookViewModel)this.ViewModel).IsEditable = false;
			}
            // Режим редактирования
			else if (WorkRegime.Value == 1m)
			{
                ((RAddressReferenceBookViewModel)this.ViewModel).IsCreateNew = false;
                ((RAddressReferenceBookViewModel)this.ViewModel).IsEditable = true;
			}
            // Режим создания нового
            else if (WorkRegime.Value == 2m)
            {
                ((RAddressReferenceBookViewModel)this.ViewModel).IsCreateNew = true;
                ((RAddressReferenceBookViewModel)this.ViewModel).IsEditable = true;

                ((RAddressReferenceBookViewModel)this.ViewModel).NewAddressReferenceBookElementType = this.NewObjectType.Value;
            }

			// The base start runs only after the view model flags have been set.
			base.OnStarting(activityParameters);
        }

        protected override void OnTerminating()
        {
			

			base.OnTerminating();
        }
	}
}
