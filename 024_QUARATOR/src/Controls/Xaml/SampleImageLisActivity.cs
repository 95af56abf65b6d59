/*
 * A phase activity that hands the script state to its base class and, on every call, creates a new
 * SampleImageLisViewModel tied to this activity and a new SampleImageLisView.
 */
using QUARATOR.Core;
using LANVOVO.Core.Images;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;
using QUARATOR.Activity.Core;

namespace QUARATOR.Controls.Xaml
{
    public class SampleImageLisActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Инициализирует экземпляр класса, реализующего активность 
        /// Отобразить демонстрационный ворклист
        /// </summary>
		public SampleImageLisActivity(IScriptState scriptState) : base(scriptState)
		{
		}

        protected override IViewModel OnGetViewModel()
        {
            return new SampleImageLisViewModel(this);
        }

        protected override IView OnGetView()
        {
            return new SampleImageLisView();
        }
    }
}
