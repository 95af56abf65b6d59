/*
 * Drives the edit or delete dialog for one stored typal variant of restructuring-arrangement
 * parameters. The constructor takes the variant id and working mode from the activity, loads the
 * business object and chooses the confirmation question for the OK button. Registration date and
 * user are read lazily from the object's first history cut. State flags map ApplicationStateID
 * values 0, 1 and 2. OK is enabled only when the variant or its special attributes need saving, or
 * IsDeleteObject is set, and it then deletes or saves through the provider before the base save
 * runs.
 */
using System;
using System.ComponentModel.DataAnnotations;

using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.Document;
using QUARATOR.Business.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using QUARATOR.Documents.DALDAVEL.Applications.Activities;
using QUARATOR.Activity.OperationEngine;
using QUARATOR.Unity.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Documents.DALDAVEL.Applications.Views;
using QUARATOR.Business.BankTopology;

namespace QUARATOR.Documents.DALDAVEL.Applications.ViewModels
{
    class DebtRestructArrangeParamsTypalVariantViewModel : RBaseEditablePhaseViewModel
    {
        #region Конструктор
        public DebtRestructArrangeParamsTypalVariantViewModel(IActivity activity)
            : base(activity)
        {
            // The cast throws InvalidCastException if the view model is given any other activity
            // type.
            _activity = (DebtRestructArrangeParamsTypalVariantActivity) activity;

            // The constructor only loads an existing record by VariantID and never creates one, so
            // a new variant cannot be started from this view model.
            DebtRestructArrangeParamsTypalVariant = REnvironment.Current.BusinessObjectFactory.GetObject<RDebtRestructArrangeParamsTypalVariant>(_activity.VariantID);

            base.EditMode = _activity.WorkingMode;

            // включить использование базовой диалоговой формы для подтверждения операций удаления и сохранения
            UseStandardUserConfirmFramework = true;
            ConfirmQuestionOnOk = true;
         
            // Delete mode gets the deletion question; every other working mode gets the save
            // question.
            QuestionTitleOnOk = _activity.WorkingMode == ViewModelEditMode.Delete
                                    ? "Удалить типовой вариант параметров соглашения о реструктуризации кредита?"
                                    : "Сохранить изменения в записи по типовому варианту параметров соглашения о реструктуризации кредита?";
        }
        #endregion

        #region Конструируемые контролы

        private DebtRestructArrangeParamsTypalVariantActivity _activity;

        #endregion

        #region Типовой вариант параметров соглашения о реструктуризации кредита

        private RDebtRestructArrangeParamsTypalVariant _debtRestructArrangeParamsTypalVariant;
        /// <summary>
        /// Типовой вариант параметров соглашения о реструктуризации кредита
        /// </summary>
        public RDebtRestructArrangeParamsTypalVariant DebtRestructArrangeParamsTypalVariant
        {
            get { return _debtRestructArrangeParamsTypalVariant; }
            set
            {
                _debtRestructArrangeParamsTypalVariant = value;
                // Notifies bindings so views showing the variant rebind when a different object is
                // assigned.
                RaisePropertyChanged(() => DebtRestructArrangeParamsTypalVariant);
            }
        }

        private DateTime? _regDate;
        /// <summary>
        /// Дата регистрации
        /// </summary>
        public DateTime? RegDate
        {
            get
            {
                // Computed on first read and cached in _regDate. If the variant has no history
                // cut, the field stays null and the lookup is retried on the next read. A later
                // assignment of a different variant does not refresh a value already cached.
                if (_regDate == null && DebtRestructArrangeParamsTypalVariant != null)
                {
                    ICutOfHistory objCoh = DebtRestructArrangeParamsTypalVariant.CutOfHistoryCollection.GetFirstCutOfHistory();
                    if (objCoh != null)
                    {
                        _regDate = objCoh.ChangeDate;
                    }
                }
                return _regDate;
            }
        }

        private IUser _regUser;
        /// <summary>
        /// Зарегистрировавший пользователь
        /// </summary>
        public IUser RegUser
        {
            get
            {
                // Same lazy rule as RegDate: the employee of the first history cut is cached once
                // found and is not refreshed when the variant property is reassigned.
                if (_regUser == null && DebtRestructArrangeParamsTypalVariant != null)
                {
                    ICutOfHistory objCoh = DebtRestructArrangeParamsTypalVariant.CutOfHistoryCollection.GetFirstCutOfHistory();
                    if (objCoh != null)
                    {
                        _regUser = objCoh.Employee;
                    }
                }
                return _regUser;
            }
        }

        public bool IsDebug { get { return REnvironment.Current.IsDebug; } }

        /// <summary>
        /// Признак того, что вариант создан
        /// </summary>
        public bool IsCreated
        {
            // These flags read State without a null check, so they need a loaded variant with a
            // non-null State. With ID 1, IsActive is true and the other two flags are false.
            get { return DebtRestructArrangeParamsTypalVariant.State.ApplicationStateID == 0; }
        }

        /// <summary>
        /// Признак того, что вариант рассмотрен и одобрен, активен
        /// </summary>
        public bool IsActive
        {
            get { return DebtRestructArrangeParamsTypalVariant.State.ApplicationStateID == 1; }
        }

        /// <summary>
        /// Признак того, что документ отменен
        /// </summary>
        public bool IsCanceled
        {
            get
            {
                return DebtRestructArrangeParamsTypalVariant.State.ApplicationStateID == 2;
            }
        }

        #endregion

        #region Переопределяемые методы

        protected override void VirtOnSave(QUARATOR.Common.IRSaveProvider provider, object okCommandParam)
        {
            // IsDeleteObject picks between removing and writing the variant, and base.VirtOnSave
            // runs afterwards with the same provider.
            if (IsDeleteObject)
            {
                DebtRestructArrangeParamsTypalVariant.Delete(provider);
            }
            else
            {
                DebtRestructArrangeParamsTypalVariant.Save(provider);
            }
            base.VirtOnSave(provider, okCommandParam);
        }

        protected override bool OnCanOkCommand()
        {
            // Changes inside SpecialAttributes count separately from the variant's own changes.
            // Example: in edit mode with neither changed, both flags are false, so OK stays
            // disabled unless IsDeleteObject is set.
            bool bNeedToSave = DebtRestructArrangeParamsTypalVariant != null &&
                               DebtRestructArrangeParamsTypalVariant.NeedToSave;

            bool bSpecialAttributesNeedToSave = DebtRestructArrangeParamsTypalVariant != null &&
                                                DebtRestructArrangeParamsTypalVariant.SpecialAttributes != null &&
                                                DebtRestructArrangeParamsTypalVariant.SpecialAttributes.NeedToSave;
            return base.OnCanOkCommand() &&
                   (bNeedToSave ||
                    bSpecialAttributesNeedToSave ||
                    IsDeleteObject);
        }

        protected override void OnClose()
        {
            // Validation errors are dropped before the base close, so none carry over once the
            // dialog is closed.
            ErrorCollection.Clear();
            base.OnClose();
        }

        #endregion
    }
}
