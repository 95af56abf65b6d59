/*
 * Prepares the phase for concluding a deal under a conversion agreement, resolving IDs from
 * parameters and the operation document before the phase starts. In creation mode the agreement ID
 * comes from the parameter or, if that is absent, from the single operation document. In every
 * other mode the single operation document supplies DealId and DealTypeId. Any RGeneralException
 * raised while resolving is copied into the script's errors and ends the activity, and the base
 * start does not run. ConversionDealViewModel receives the activity itself, with the IDs settled
 * here.
 */
using QUARATOR.Business.BankOperation;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Documents.DALDAVEL.Applications.ViewModels;
using QUARATOR.Documents.DALDAVEL.Presentation;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.Document;

namespace QUARATOR.Documents.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Действие заключения сделки по конверсионному договору.
    /// </summary>
    public class ConversionDealActivity : QUARATOR.Activity.Core.RBasePhaseActivity
    {
        #region Конструктор
        /// <summary>
        /// Конструктор
        /// </summary>
        public ConversionDealActivity(IScriptState scriptState)
            : base(scriptState)
        { }

        #endregion

        #region Параметры
        /// <summary>
        /// Режим работы формы
        /// </summary>
        [QUARATOR.Activity.Core.ActivityParameterAttribute(AlternativeName = "РежимРаботы")]
        public NumberWrapper WorkingModeParam { get; set; }

        /// <summary>
        /// Режим работы формы
        /// </summary>
        public DealViewModelEditMode WorkingMode
        {
            get
            {
                // A missing value means ViewObject; any present value is cast to
                // DealViewModelEditMode unchanged.
                return (WorkingModeParam.Value.HasValue) ? ((DealViewModelEditMode)WorkingModeParam.Value.Value) : DealViewModelEditMode.ViewObject;
            }
        }
        /// <summary>
        /// Идентификатор договора
        /// </summary>
        [QUARATOR.Activity.Core.ActivityParameterAttribute(AlternativeName = "ИдДоговора")]
        public NumberWrapper AgreeIdParam { get; set; }
        /// <summary>
        /// Идентификатор договора
        /// </summary>
        public decimal? AgreeId { get { return this.AgreeIdParam.Value; } set { this.AgreeIdParam.Value = value; } }

        /// <summary>
        /// поле для хранения переданного идентификтора документа
        /// </summary>
        public decimal? DealId { get; set; }

        /// <summary>
        /// поле для хранения переданного идентификтора типа документа
        /// </summary>
        public decimal? DealTypeId { get; set; }
        #endregion

        #region Переопределения
        protected override void OnStarting(QUARATOR.Activity.Core.IActivityParameters activityParameters)
        {
            try
            {
                if (this.WorkingMode == DealViewModelEditMode.NewObject)
                {
                    // A passed agreement ID takes priority, and in that case creation needs no
                    // operation document at all.
                    if (!this.AgreeId.HasValue)
                    {
                        // Exactly one operation document must be present to take the agreement
                        // from; zero or several both report OPERDOC004.
                        if (base.ScriptState.OperationDocuments.Count != 1)
                            throw new RGeneralException("OPERDOC004", base.ScriptState.OPID.ToString());
                        this.AgreeId = ((IDraftOperationDocument)base.ScriptState.OperationDocuments[0]).PrimaryObjectID;
                        if (!this.AgreeId.HasValue)
                        {
                            throw new RGeneralException("Не задан ИД договора по конверсионной операции.");
                        }
                    }
                }

                // Non-create modes always need exactly one operation document, even when an
                // agreement ID was passed.
                if (this.WorkingMode != DealViewModelEditMode.NewObject)
                {
                    if (base.ScriptState.OperationDocuments.Count != 1)
                        throw new RGeneralException("OPERDOC004", base.ScriptState.OPID.ToString());

                    this.DealId = ((IDraftOperationDocument)base.ScriptState.OperationDocuments[0]).PrimaryObjectID;
                    // DealId and DealTypeId are plain properties, not script parameters, so they
                    // are filled only here.
                    this.DealTypeId = base.ScriptState.OperationDocuments[0].PrimaryObjectTypeID;
                }

                base.OnStarting(activityParameters);
            }
            catch (RGeneralException exc)
            {
                // The errors carried by the exception are appended to the script state, and then
                // the activity is terminated.
                base.ScriptState.ErrorCollection.AddRange(exc.ErrorCollection);
                base.Terminate();
            }
        }


        protected override QUARATOR.View.Core.IView OnGetView()
        {
            return new QUARATOR.Documents.DALDAVEL.Presentation.ConversionDealView(); ;
        }

        protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
        {
            return new ConversionDealViewModel(this);
        }

        #endregion
    }
}
