using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core.OperationEngine.Activities;
using QUARATOR.ViewModel.Core;
using QUARATOR.TypeManager.DALDAVEL.Applications;
using QUARATOR.Activity.Core;
using QUARATOR.View.Core;

namespace QUARATOR.TypeManager.DALDAVEL.Applications
{
	/// <summary>
	/// Opens the protocol record form; the view model reads IdProtocolRecord through this activity.
	/// </summary>
	public class ProtocolRecordActivity : RBasePhaseActivity
	{	
		/// <summary> Конструктор </summary>
		public ProtocolRecordActivity( IScriptState scriptState ) : base( scriptState )
		{
		}		

		/// <summary>
		/// Возвращает действие, задаваемое классом
		/// </summary>
		/// <returns>Действие</returns>
		protected override IViewModel OnGetViewModel()
		{
			// The view model is given this activity so it can read IdProtocolRecord.
			return new ProtocolRecordViewModel(this);
		}


		/// <summary>
		/// Возвращает представление
		/// </summary>
		/// <returns>Представление</returns>
		protected override IView OnGetView()
		{
			// Paired with the protocol record view model above.
			return new ProtocolRecordView();
		}

		/// <summary>
		/// Идентификатор выбранного в списке элемента
		/// </summary>
		public NumberWrapper IdProtocolRecord { get; set; }
	}
}
