using QUARATOR.CoreActivities.ProgressBar;
using QUARATOR.Activity.Core;
 

namespace QUARATOR.DataExport.DALDAVEL.Applications.Activities
{
	/// <summary>
  /// Модель представления для активности "Пустая".
  /// </summary>
	public class REmptyViewModel :RProgressBarModel
  {
  
  	/// <summary>
  	/// Progress model shown while the tax export thread runs; it sets only the title.
  	/// </summary>
  	public REmptyViewModel(QUARATOR.Activity.Core.IActivity activity)
      : base(activity)
    {
    	this.Title="Процесс выгрузки в ФНС";
    }
		
		    /// <summary>
		    /// Разрешает закрытие модели представления
		    /// </summary>
		    protected override bool OnCanCloseCommand()
		    {
		      // Closing is refused so the window stays up while the export runs.
		      return false;
		    }
		    
  }
  
}
