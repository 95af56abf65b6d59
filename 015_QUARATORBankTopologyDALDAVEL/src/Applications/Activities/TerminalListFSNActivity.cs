/*
 * Defines the FSN terminal-list stage, which pairs a TerminalListFNSView with a
 * TerminalListFNSViewModel bound to this activity. On start it copies the signer parameters into
 * the view model. A numeric flag becomes the IsRepresentative boolean, and the job, surname, name,
 * patronymic and document strings are passed through as they are, without trimming or checks.
 */
namespace QUARATOR.BankTopology.DALDAVEL.Applications.Activities
{
	using QUARATOR.Activity.Core;
	using QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels;
	using QUARATOR.BankTopology.DALDAVEL.Applications.Views;
	using QUARATOR.Core.OperationEngine;
	using QUARATOR.Core;


	/// <summary>
	///  ФСН список терминалов
	/// </summary>
	[ActivityParameters(typeof(ActivityParametersCollection))]
	public class TerminalListFSNActivity : RBasePhaseActivity
	{
		public TerminalListFSNActivity(IScriptState scriptState)
			: base(scriptState)
		{
		}


		protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
		{
			return new TerminalListFNSViewModel(this);
		}

		protected override QUARATOR.View.Core.IView OnGetView()
		{
			return new TerminalListFNSView();
		}

		/// <summary>
		/// IsRepresentative is true only for a flag value of exactly 2. A flag of 0 or 1 gives
		/// false, and so does an unset flag, whose nullable Value compares unequal to 2. All six
		/// copies run before base.OnStarting.
		/// </summary>
		protected override void OnStarting(IActivityParameters parameters)
		{
			// Проверка режима работы
			TerminalListFNSViewModel terminalListFNSViewModel = ViewModel as TerminalListFNSViewModel;
			if (terminalListFNSViewModel == null)
			{
				// Код ошибик.
				Terminate();
			}

			//Признак подпись. 0- заграничный; 1- российский.
			terminalListFNSViewModel.IsRepresentative = SignerFlag.Value == 2;

			// Должность подписанта.
			terminalListFNSViewModel.Job = this.SignerJob.Value;

			// Фамилия подписанта.
			terminalListFNSViewModel.Famil = this.SignerFamil.Value;

			// Имя подписанта
			terminalListFNSViewModel.Name = this.SignerName.Value;

			// Отчество подписанта
			terminalListFNSViewModel.Otch = this.SignerOtch.Value;

			// Документ подтверждающий полномочия представителя
			terminalListFNSViewModel.Doc = this.SignerDoc.Value;

			base.OnStarting(parameters);
		}

		/// <summary>
		/// Признак подпись
		/// </summary>
		[QUARATOR.Activity.Core.ActivityParameterAttribute(AlternativeName = "ПодписантПризнак")]
		public QUARATOR.Core.NumberWrapper SignerFlag { get; set; }

		/// <summary>
		/// Должность подписанта "ПодписантДолжность"
		/// </summary>
		[QUARATOR.Activity.Core.ActivityParameterAttribute(AlternativeName = "ПодписантДолжность")]
		public QUARATOR.Core.StringWrapper SignerJob { get; set; }

		/// <summary>
		/// Фамилия подписанта "ПодписантФамилия"
		/// </summary>
		[QUARATOR.Activity.Core.ActivityParameterAttribute(AlternativeName = "ПодписантФамилия")]
		public QUARATOR.Core.StringWrapper SignerFamil { get; set; }

		/// <summary>
		/// Имя подписанта "ПодписантИмя"
		/// </summary>
		[QUARATOR.Activity.Core.ActivityParameterAttribute(AlternativeName = "ПодписантИмя")]
		public QUARATOR.Core.StringWrapper SignerName { get; set; }

		/// <summary>
		/// Отчество подписанта "ПодписантОтчество"
		/// </summary>
		[QUARATOR.Activity.Core.ActivityParameterAttribute(AlternativeName = "ПодписантОтчество")]
		public QUARATOR.Core.StringWrapper SignerOtch { get; set; }

		/// <summary>
		/// "ПодписантДокумент"
		/// </summary>
		[QUARATOR.Activity.Core.ActivityParameterAttribute(AlternativeName = "ПодписантДокумент")]
		public QUARATOR.Core.StringWrapper SignerDoc { get; set; }

	}
}
