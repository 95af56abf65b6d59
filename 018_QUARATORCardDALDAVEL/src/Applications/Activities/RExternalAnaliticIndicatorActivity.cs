/*
 * Activity that opens an analytic indicator screen for one external system, chosen by the constant
 * name bound to ExternalSystemConstNameParam. ExternalSystem looks that name up in
 * RExternalSystemCollectionPull on first read and keeps the result. OnGetViewModel passes that
 * system with the fixed TypeID to the view model. OnStarting checks that the name is set and that
 * a system was found, adding an error and calling Terminate in each failing case, before the base
 * start runs.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Card.DALDAVEL.Presentation;
using QUARATOR.Card.DALDAVEL.Applications.ViewModels;


using QUARATOR.Core;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Card.DALDAVEL.LongProcedure.Activities;

namespace QUARATOR.Card.DALDAVEL.Applications.Activities
{
	internal class RExternalAnaliticIndicatorActivity: RBasePhaseActivity
	{
		public RExternalAnaliticIndicatorActivity(IScriptState scriptState)
            : base(scriptState)
        {
 
        }



        protected override IView OnGetView()
        {
            return new RExternalAnaliticIndicatorActivityView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new RExternalAnaliticIndicatorActivityViewModel(this, ExternalSystem, TypeID);
        }

		#region Реквизиты активности

        /// <summary>
        /// Backing field for the bound constant name, which is the lookup key for ExternalSystem.
        /// </summary>
        StringWrapper objExternalSystemConstName;


        /// <summary>
        /// Constant name of external system
        /// </summary>
        [ActivityParameter(
            AlternativeName = "КонстИмяВнешСист"
        )]
        StringWrapper ExternalSystemConstNameParam
        {
            get
            {
                return objExternalSystemConstName;
            }
            set
            {
                objExternalSystemConstName = value;
            }
        }

        #endregion

        #region Функциональная часть активности
        #region Переменные

        private QUARATOR.Business.ExternalSystem.RExternalSystem objExternalSystem;

        #endregion Переменные

        #region Свойства
        public RExternalSystem ExternalSystem
        {
            get
            {
                if (null == objExternalSystem)
                {
                    // Only a found system is kept. A null lookup result is retried on the next
                    // read.
                    objExternalSystem = RExternalSystemCollectionPull.ExternalSystems.Find(ExternalSystemConstNameParam.Value);
                }
                return objExternalSystem;
            }
        }


        public decimal TypeID
        {
            get
            {
                // Fixed value passed to the view model; no parameter changes it.
                return 160;
            }
        }

        #endregion Свойства

        #endregion


        protected override void OnStarting(IActivityParameters activityParameters)
        {
        	// A missing or empty name is reported as ERROR_PARAMS.
        	if (ExternalSystemConstNameParam == null || string.IsNullOrEmpty(ExternalSystemConstNameParam.Value))
        	{
        		ScriptState.AddError("ERROR_PARAMS", "Не задан параметр 'КонстИмяВнешСист'");
        		Terminate();
        	}
        	
        	if (ExternalSystem == null)
        	{
        		// A name that matches no system is reported as RJ001, with the name itself as the
        		// message text.
        		ScriptState.AddError("RJ001", ExternalSystemConstNameParam.Value);
        		Terminate();
        	}
        	
            base.OnStarting(activityParameters);
        }
	}
}
