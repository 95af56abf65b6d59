using System;
using QUARATOR.Activity.Core;
using QUARATOR.Assert;
using QUARATOR.Collection.Builder.General.Conditions;
using QUARATOR.Common;
using QUARATOR.Controls.Xaml;
using QUARATOR.Core;
using QUARATOR.Core.Collections;
using QUARATOR.Legal.Applications.ViewModels;
using QUARATOR.Legal.Presentation;
using QUARATOR.Legal;
using QUARATOR.Staff;
using QUARATOR.StaffProxy.MessageService;
using QUARATOR.View.Core;
using QUARATOR.XamlControls;
using QUARATOR.ViewModel.Core;
using QUARATOR.Operation.Metacloud.Client.Implementation;
using QUARATOR.TypeManager.Client;
using QUARATOR.BankOperation;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Collection;
using QUARATOR.Business.BankOperation;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Legal.Applications.Activities
{
	/// <summary>
	/// Визуальная активность LegalActivity.
	/// </summary>
	public class LegalActivity : RBasePhaseActivity
	{
		/// <summary>
		/// Конструктор нового экземпляра LegalActivity.
		/// </summary>
		/// <param name="scriptState">Состояние выполняемого скрипт-процесса.</param>
		public LegalActivity(IScriptState scriptState)
			: base(scriptState)
		{
		}

		/// <summary>
		/// Код организации.
		/// </summary>
		public System.Nullable<decimal> LegalId
		{
			// With no operation documents the id comes from the LegalOrganizationID parameter;
			// otherwise the first document's primary object wins.
			get { return this.ScriptState.OperationDocuments.Count < 1 ? this.LegalOrganizationID.Value : ((IDraftOperationDocument)this.ScriptState.OperationDocuments[0]).PrimaryObjectID; }
		}

		/// <summary>
		/// Код режима работы.
		/// </summary>
		public NumberWrapper WorkModeID { get; set; }

		/// <summary>
		/// Режим работы.
		/// </summary>
		public ViewModelEditMode WorkingMode
		{
			// A null mode counts as 0; only Create and ReadOnly pass through, every other value,
			// including Edit, falls back to Direct.
			get
			{
				var workingMode = (ViewModelEditMode)(WorkModeID.Value == null ? 0 : (int)WorkModeID.Value);

				switch (workingMode)
				{
					case ViewModelEditMode.Create:
					case ViewModelEditMode.ReadOnly:
						return workingMode;
					default:
						return ViewModelEditMode.Direct;
				}
			}
		}

		/// <summary>
		/// Код юр. лица
		/// </summary>
		public NumberWrapper LegalOrganizationID { get; set; }

		/// <summary>
		/// Код юр. лица
		/// </summary>
		public NumberWrapper OutLegalOrganizationID { get; set; }

		/// <summary>
		/// Метод получения представления компонента.
		/// </summary>
		/// <returns>Представление данного компонента.</returns>
		protected override IView OnGetView()
		{
			return new LegalView();
		}
		
		/// <summary>
		/// Получение модели представления компонента.
		/// </summary>
		/// <returns>Модель представления данного компонента.</returns>
		protected override IViewModel OnGetViewModel()
		{
			return new LegalViewModel(this);
		}

	}
}
