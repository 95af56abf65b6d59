using System;
using QUARATOR.Activity.Core;
using QUARATOR.Card.DALDAVEL.Application.ViewModels;
using QUARATOR.Card.DALDAVEL.Views;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Card.DALDAVEL.Application.Activities
{
    public class RSendOnProcessingActivity: RBasePhaseActivity
    {
        public RSendOnProcessingActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        #region Свойства

        /// <summary>
        /// Режим работы
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимРаботы")]
        protected NumberWrapper NMode { get; set; }

        /// <summary>
        /// Текущий режим работы этапа
        /// </summary>
        public ModeProcessingWindow Mode
        {
            get { return this.ConvertToEnum(this.NMode); }
        }

        #endregion //Свойства

        #region Методы

        protected override IViewModel OnGetViewModel()
        {
            return new RSendOnProcessingEditViewModel(this);
        }

        protected override IView OnGetView()
        {
            return new RSelectMesForProcessing();
        }

        private ModeProcessingWindow ConvertToEnum(NumberWrapper mode)
        {
            ModeProcessingWindow objMode = ModeProcessingWindow.SendOnProcessing;
            if (mode != null && mode.Value != null)
            {
                try
                {
                    if (Convert.ToInt32(mode.Value.Value) == 1)
                        objMode = ModeProcessingWindow.ControlProcessMes;
                }

                catch (FormatException)
                {
                }
            }
            return objMode;
        }
        #endregion //Методы
    }
}
