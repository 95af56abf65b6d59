using System.CodeDom.Compiler;

using QUARATOR.Core;
using QUARATOR.Utility;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;
using QUARATOR.TypeManager.DALDAVEL.Applications.ViewModels;
using QUARATOR.TypeManager.DALDAVEL.Applications.Views;
using QUARATOR.Activity.Core;
using QUARATOR.View.Core;
using QUARATOR.TypeManager.Presentation;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.Activities
{
	/// <summary>
	/// Класс представляет действие, отображающее список аудиторуемых мест
	/// </summary>
	public class AuditablePlacesActivity : RBasePhaseActivity
	{
		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="scriptState">Состояние сценария</param>
		public AuditablePlacesActivity( IScriptState scriptState )
			: base( scriptState )
		{
		}

		/// <summary>
		/// Возвращает действие, задаваемое классом
		/// </summary>
		/// <returns>Действие</returns>
		protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
		{
			// The view model is given this activity so it can reach the scenario state it was
			// started with.
			return new AuditablePlacesViewModel( this );
		}

		/// <summary>
		/// Возвращает представление
		/// </summary>
		/// <returns>Представление</returns>
		protected override QUARATOR.View.Core.IView OnGetView()
		{
			// A fresh view instance on each call, paired with the places view model; nothing here
			// caches it.
			return new AuditablePlacesView();
		}

	}
}
