/*
 * RDocumentSpecialPayment ties one source document to three candidate special payments (budget,
 * ident and GKX), and SpecialPaymentType selects which of them is in use. The first read of any of
 * them runs CheckSpecialPayment. It looks up the stored special payment by the document ID and
 * reference type, places it in its matching slot, builds New placeholders for the empty slots and
 * points all three at the document. NeedToSave marks the slots that are not selected as Deleted
 * and reports whether any slot needs saving. Saving writes all three, and deleting removes only
 * those with positive IDs.
 */
using System.Linq.Expressions;

using QUARATOR.Common;
using QUARATOR.Business;
using QUARATOR.Business.Core;
using QUARATOR.BusinessFactory;

namespace QUARATOR.Business.Payment
{
    public class RDocumentSpecialPayment : RBaseObject
    {
        private RGISPayment objBudgetPayment;
        private RIdentPayment objIdentPayment;
        private RGKXPayment objGKXPayment;
        private RSpecialPaymentTypes specialPaymentType;
        private RSpecialSourceDocPaymentTypes sourceDocPaymentTypes;
        /// <summary>
        /// The source document. CheckSpecialPayment reads its ID for the lookup and assigns it as
        /// Payment on all three slots.
        /// </summary>
        private IObject sourceDoc;
        private bool isLoad;

        #region //Конструкторы, Инициализация
        /// <summary>
        /// The constructor only stores its inputs; the lookup waits until a payment property is
        /// first read.
        /// </summary>
        public RDocumentSpecialPayment(IObject sourceDoc, RSpecialSourceDocPaymentTypes sourceDocPaymentTypes)
        {
            this.sourceDocPaymentTypes = sourceDocPaymentTypes;
            this.sourceDoc = sourceDoc;
        }
        #endregion

        #region //Свойства
        /// <summary>
        /// A null slot triggers CheckSpecialPayment, which fills all three slots and resets
        /// SpecialPaymentType. Setting this property to null therefore makes the next read repeat
        /// the lookup. When a stored payment exists, that also replaces the other slots with fresh
        /// placeholders.
        /// </summary>
        public RGISPayment BudgetPayment
        {
            get
            {
                if (this.objBudgetPayment == null)
                {
                    CheckSpecialPayment();
                }
                return this.objBudgetPayment;
            }
            set
            {
                this.objBudgetPayment = value;
                NotifyPropertyChanged(() => this.BudgetPayment);
            }
        }
        public RIdentPayment IdentPayment
        {
            get
            {
                if (this.objIdentPayment == null)
                {
                    CheckSpecialPayment();
                }
                return this.objIdentPayment;
            }
            set
            {
                this.objIdentPayment = value;
                NotifyPropertyChanged(() => this.IdentPayment);
            }
        }
        public RGKXPayment GKXPayment
        {
            get
            {
                if (this.objGKXPayment == null)
                {
                    CheckSpecialPayment();
                }
                return this.objGKXPayment;
            }
            set
            {
                this.objGKXPayment = value;
                NotifyPropertyChanged(() => this.GKXPayment);
            }
        }

        public RSpecialPaymentTypes SpecialPaymentType
        {
            get
            {
                // IdentPayment is read only so that a first call runs CheckSpecialPayment and
                // derives the type before it is returned.
                var b = IdentPayment;
                return this.specialPaymentType;
            }
            set
            {
                this.specialPaymentType = value;
                RaisePropertyChanged(() => SpecialPaymentType);
            }
        }

        /// <summary>
        /// Each slot gets Deleted = true unless it matches SpecialPaymentType. For example,
        /// GKXPayment leaves only the GKX slot undeleted. A selected budget payment that is already
        /// stored and not Formed is reset to Formed with the Edit action.
        /// </summary>
        private void CheckNeedToSaveSpecialPayment()
        {
            // типо платежа
            if (SpecialPaymentType != RSpecialPaymentTypes.BudgetPayment)
            {
                this.BudgetPayment.Deleted = true;
            }
            else
            {
                this.BudgetPayment.Deleted = false;
                // Обновить статус в случае редактирования
                if (this.BudgetPayment.New == false && this.BudgetPayment.Status != GISPaymentState.Formed)
                {
                    BudgetPayment.Status = GISPaymentState.Formed;
                    BudgetPayment.LastActionType = RSpecialPaymentLastAction.Edit;
                }
            }

            // Реквизитный платеж
            if (SpecialPaymentType != RSpecialPaymentTypes.IdentPayment)
            {
                this.IdentPayment.Deleted = true;
            }
            else
            {
                this.IdentPayment.Deleted = false;
            }

            // Платеж по ГКХ
            if (SpecialPaymentType != RSpecialPaymentTypes.GKXPayment)
            {
                this.GKXPayment.Deleted = true;
            }
            else
            {
                this.GKXPayment.Deleted = false;
            }
        }

        /// <summary>
        /// The stored payment is cast into all three slots. Each slot that stays non-null sets the
        /// type, in budget, ident, GKX order, so the last match wins. If nothing is stored, the
        /// type stays None. Example: a stored RGKXPayment leaves the budget and ident slots empty,
        /// they get placeholders, and the type becomes GKXPayment.
        /// </summary>
        private void CheckSpecialPayment()
        {
            RSpecialPaymentTypes newSpecialPaymentType = RSpecialPaymentTypes.None;

            var specialPayment = RSpecialPayment.GetBySEID(this.sourceDoc.ID, this.sourceDocPaymentTypes);
            if (specialPayment != null)
            {
                objBudgetPayment = specialPayment as RGISPayment;
                objIdentPayment = specialPayment as RIdentPayment;
                objGKXPayment = specialPayment as RGKXPayment;
            }

            if (this.objBudgetPayment == null)
            {
                this.objBudgetPayment = new RGISPayment();
                this.objBudgetPayment.New = true;
                this.objBudgetPayment.RefferenceType = this.sourceDocPaymentTypes;
                objBudgetPayment.Status = GISPaymentState.Formed;
                objBudgetPayment.LastActionType = RSpecialPaymentLastAction.Registration;
            }
            else
            {
                newSpecialPaymentType = RSpecialPaymentTypes.BudgetPayment;
            }
            if (this.objIdentPayment == null)
            {
                this.objIdentPayment = new RIdentPayment();
                this.objIdentPayment.New = true;
                this.objIdentPayment.RefferenceType = this.sourceDocPaymentTypes;
                // The new ident placeholder starts in the application state with ID 1 from its
                // metadata.
                this.objIdentPayment.State = this.objIdentPayment.MetadataObject.ApplicationStates.FindByApplicationStateID(1);
                this.objIdentPayment.LastActionType = RSpecialPaymentLastAction.Registration;
            }
            else
            {
                newSpecialPaymentType = RSpecialPaymentTypes.IdentPayment;
            }

            if (this.objGKXPayment == null)
            {
                this.objGKXPayment = new RGKXPayment();
                this.objGKXPayment.New = true;
                this.objGKXPayment.RefferenceType = this.sourceDocPaymentTypes;
                this.objGKXPayment.State = this.objGKXPayment.MetadataObject.ApplicationStates.FindByApplicationStateID(1);
                this.objGKXPayment.LastActionType = RSpecialPaymentLastAction.Registration;
            }
            else
            {
                newSpecialPaymentType = RSpecialPaymentTypes.GKXPayment;
            }
            // Установить ИД Платежного документа
            this.objBudgetPayment.Payment = this.sourceDoc;
            objIdentPayment.Payment = this.sourceDoc;
            objGKXPayment.Payment = this.sourceDoc;

            this.SpecialPaymentType = newSpecialPaymentType;
        }
        #endregion

        #region Методы RBaseObject
        /// <summary>
        /// This getter has a side effect: it sets the Deleted flags on all three slots before the
        /// check. It returns true if any slot needs saving.
        /// </summary>
        public override bool NeedToSave
        {
            get
            {
                CheckNeedToSaveSpecialPayment();

                return this.BudgetPayment.NeedToSave || this.IdentPayment.NeedToSave || this.GKXPayment.NeedToSave;
            }
        }

        /// <summary>
        /// This method does not set the Deleted flags itself, so each slot saves with the flags
        /// left by the last NeedToSave read or by a caller.
        /// </summary>
        protected override void VirtSave(IRSaveProvider provider)
        {
            this.BudgetPayment.Save(provider);
            this.IdentPayment.Save(provider);
            this.GKXPayment.Save(provider);
        }

        protected override void VirtDelete(IRSaveProvider pConnection)
        {
            // A slot whose ID is 0 or less has never been stored, so it is skipped.
            if (this.BudgetPayment.ID > 0)
            {
                this.BudgetPayment.Delete(pConnection);
            }
            if (this.IdentPayment.ID > 0)
            {
                this.IdentPayment.Delete(pConnection);
            }
            if (this.GKXPayment.ID > 0)
            {
                this.GKXPayment.Delete(pConnection);
            }
        }

        #endregion
    }
}
