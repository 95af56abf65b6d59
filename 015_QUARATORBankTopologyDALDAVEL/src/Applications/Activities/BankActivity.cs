/*
 * Defines the bank stage, which builds a new BankView and a BankViewModel bound to this activity.
 * Before starting, it rejects an operation that carries more than one document. The IsReadOnly and
 * Mode values are bound from the stage parameters named in their attributes.
 */
namespace QUARATOR.BankTopology.DALDAVEL.Applications.Activities
{
	using QUARATOR.Activity.Core;
	using QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels;
	using QUARATOR.BankTopology.DALDAVEL.Applications.Views;
	using QUARATOR.Core.OperationEngine;
	using QUARATOR.Core;


	/// <summary>
	///  Этап банка
	/// </summary>
	[ActivityParameters(typeof(ActivityParametersCollection))]
	internal class BankActivity : RBasePhaseActivity
	{
		public BankActivity(IScriptState scriptState)
			: base(scriptState)
		{
		}


		protected override void OnStarting(IActivityParameters activityParameters)
		{
			// Zero documents pass this check. Only a count of two or more reports the error, with
			// the operation id as its argument, and terminates the stage.
			if (ScriptState.OperationDocuments.Count > 1)
			{
				ScriptState.AddError("OPERDOC004", ScriptState.OPID.ToString());
				Terminate();
			}
			base.OnStarting(activityParameters);
		}

		protected override QUARATOR.View.Core.IView OnGetView()
		{

			return new BankView();
		}

		protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
		{
			return new BankViewModel(this);
		}

		/// <summary>
		/// Режим только чтение
		/// </summary>
		[QUARATOR.Activity.Core.ActivityParameterAttribute(AlternativeName = "РежимТолькоЧтение")]
		public QUARATOR.Core.BoolWrapper IsReadOnly { get; set; }

		/// <summary>
		/// Режим работы.
		/// Открыть, Редактировать
		/// </summary>
		[QUARATOR.Activity.Core.ActivityParameterAttribute(AlternativeName = "Режим")]
		public QUARATOR.Core.NumberWrapper Mode { get; set; }

	}
}
