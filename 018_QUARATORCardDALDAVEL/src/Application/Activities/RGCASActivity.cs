/*
 * Resolves how a query activity works and which query object it uses, then supplies RGCASQueryView
 * and RGCASQueryViewModel. OnGetView and OnGetViewModel both call pr_determineModeOfWork, which
 * does its work only once, so whichever of them the engine calls first sets u_modeOfWork and
 * GcasQuery for both. With a query ID the existing query is loaded and the mode is Edit or View.
 * Without one the mode is Create and a new query object is chosen by the type ID.
 */
using System;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;

using QUARATOR.Legal;

using QUARATOR.Card.DALDAVEL.Views;
using QUARATOR.Card.DALDAVEL.Application.ViewModels;
using QUARATOR.BankOperationActivities.Core;

namespace QUARATOR.Card.DALDAVEL.Application.Activities
{
    /// <summary>
    /// Активность работы с запросом в ГЧС.
    /// </summary>
    public class RGCASActivity : RBasePhaseActivity
    {
        #region Construction and Destruction

        /// <summary>
        /// Конструктор.
        /// </summary>
        public RGCASActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        #endregion

        #region Parameters

        /// <summary>
        /// Идентификатор запроса
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдЗапроса")]
        public NumberWrapper GCASQueryID 
        {
            get
            {
                // The getter creates an empty wrapper on first read, or after null was assigned,
                // so the property never returns null and only its Value decides the checks in
                // pr_determineModeOfWork.
                if (_GCASQueryID == null)
                    _GCASQueryID = new NumberWrapper();
                
                return _GCASQueryID;
            }
            set
            {
                _GCASQueryID = value;
            }
        }
        private NumberWrapper _GCASQueryID;

        /// <summary>
        /// Тип запроса
        /// </summary>
        [ActivityParameter(AlternativeName = "ТипЗапроса")]
        public NumberWrapper GCASQueryTypeID
        {
            get
            {
                if (_GCASQueryTypeID == null)
                    _GCASQueryTypeID = new NumberWrapper();

                return _GCASQueryTypeID;
            }
            set
            {
                _GCASQueryTypeID = value;
            }
        }
        private NumberWrapper _GCASQueryTypeID;

        /// <summary>
        /// Режим работы с активностью
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимРаботы")]
        public NumberWrapper ModeOfWork
        {
            get
            {
                if (_ModeOfWork == null)
                    _ModeOfWork = new NumberWrapper();

                return _ModeOfWork;
            }
            set
            {
                _ModeOfWork = value;
            }
        }
        private NumberWrapper _ModeOfWork;

        #endregion

        #region Private Fields

        private ModeOfWork u_modeOfWork;
        private Boolean b_modeOfWorkDetermined;

        #endregion

        #region Public Properties

        /// <summary>
        /// Экземпляр Запроса в ГЧС.
        /// </summary>
        public RBaseGCASQuery GcasQuery { get; private set; }

        /// <summary>
        /// <see cref="RGCASQueryView">Вид</see> Активности.
        /// </summary>
        public RGCASQueryView View_ { get; private set; }

        #endregion

        #region Protected & Public Override Methods

        protected override IView OnGetView()
        {
            pr_determineModeOfWork();

            // A new view is created on every call and stored in View_, replacing any earlier one.
            View_ = new RGCASQueryView();
            return View_;
        }

        protected override IViewModel OnGetViewModel()
        {
            pr_determineModeOfWork();
            // This passes the mode and query resolved by pr_determineModeOfWork; the query may be
            // null when lookup or creation did not succeed.
            return new RGCASQueryViewModel(this, u_modeOfWork, GcasQuery);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Определить и установить режим работы активности.
        /// </summary>
        private void pr_determineModeOfWork()
        {
            // The body runs once per instance. The flag is set at the end even after an error, so
            // later calls reuse whatever was resolved.
            if(!b_modeOfWorkDetermined)
            {
                if (GCASQueryID != null && GCASQueryID.Value != null)
                {
                    // ModeOfWork 1 gives Edit; any other value, or no value, gives View.
                    if (this.ModeOfWork != null && this.ModeOfWork.Value != null)
                        u_modeOfWork = this.ModeOfWork.Value.Value == 1 ? QUARATOR.Card.DALDAVEL.Application.Activities.ModeOfWork.Edit : QUARATOR.Card.DALDAVEL.Application.Activities.ModeOfWork.View;
                    else
                        u_modeOfWork = QUARATOR.Card.DALDAVEL.Application.Activities.ModeOfWork.View;

                    GcasQuery = RBaseGCASQuery.GetQuery(GCASQueryID.Value.Value);

                    // A query ID with no matching query records an error and terminates the
                    // activity, leaving GcasQuery null.
                    if (GcasQuery == null)
                    {
                        ScriptState.AddError("", "Не удалось найти запрос с ИД: " + GCASQueryID.Value.Value);
                        Terminate();
                    }
                }
                else
                {
                    // No query ID means a new query will be created.
                    u_modeOfWork = QUARATOR.Card.DALDAVEL.Application.Activities.ModeOfWork.Create;

                    if (GCASQueryTypeID != null && GCASQueryTypeID.Value != null)
                    {
                        // Type IDs 0 to 3 each select a query class, which is constructed with
                        // true. Any other value leaves GcasQuery null and adds no error.
                        if (GCASQueryTypeID.Value == 0)
                            GcasQuery = new RGCASQueryForCash(true);
                        else if (GCASQueryTypeID.Value == 1)
                            GcasQuery = new RGCASReplacmentCardQuery(true);
                        else if (GCASQueryTypeID.Value == 2)
                            GcasQuery = new RGCASReplacmentCardFromPullQuery(true);
                        else if(GCASQueryTypeID.Value == 3)
                            GcasQuery = new RGCASQueryForCashFromPull(true);
                    }
                    else
                    {
                        // Without a type ID no query class can be chosen, so an error is recorded
                        // and the activity is terminated.
                        ScriptState.AddError("", "Не задан тип запроса для создания запроса");
                        Terminate();
                    }
                }

                b_modeOfWorkDetermined = true;
            }            
        }

        #endregion
    }
}
