using QUARATOR.Activity.Core;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Money;
using QUARATOR.Business.PaymentTemplate;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Payment.DALDAVEL.Applications.Activities;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// View model of the phase that shows and edits a payment template: the template of the
    /// activity's id, or a new one of the owner (with the recipient's account, type and department
    /// given) when it is added; saved, or deleted in the deletion mode, when the phase is confirmed,
    /// and its id handed back as the activity's result
    /// </summary>
    public class PaymentTemplateEditViewModel : RBaseEditablePhaseViewModel
    {
        private readonly PaymentTemplateActivity m_Activity;

        public PaymentTemplateEditViewModel(IActivity activity)
            : base(activity)
        {
            m_Activity = (PaymentTemplateActivity)activity;
            PaymentTemplateAddActivity addActivity = activity as PaymentTemplateAddActivity;
            EditMode = addActivity != null ? ViewModelEditMode.NewObject
                : m_Activity.WorkMode == PaymentTemplateActivity.WorkModeTypes.View ? ViewModelEditMode.ViewObject
                : m_Activity.WorkMode == PaymentTemplateActivity.WorkModeTypes.Delete ? ViewModelEditMode.DeleteObject
                : ViewModelEditMode.EditObject;
            UseStandardUserConfirmFramework = EditMode != ViewModelEditMode.ViewObject;
            if (addActivity == null)
            {
                Template = RBusinessObjectFactory.Current.GetObject<RRetailPaymentTemplate>(m_Activity.ResultTemplateID.Value.Value);
                return;
            }
            RObject owner = RBusinessObjectFactory.Current.GetObject(addActivity.OwnerID.Value.Value, (long)addActivity.OwnerTypeID.Value.Value) as RObject;
            Template = new RRetailPaymentTemplate(owner);
            if (addActivity.RecipientAgreeID != null && !addActivity.RecipientAgreeID.IsNull)
                Template.RecipientID = addActivity.RecipientAgreeID.Value;
            if (addActivity.RecipientTypeID != null && !addActivity.RecipientTypeID.IsNull)
                Template.RecipientType = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.PaymentTemplateRecipientTypes)
                    .FindByID((int)addActivity.RecipientTypeID.Value.Value);
            if (addActivity.RecipientDepartmentID != null && !addActivity.RecipientDepartmentID.IsNull)
                Template.Department = RBusinessObjectFactory.Current.GetObject(addActivity.RecipientDepartmentID.Value.Value, typeof(IDepartment)) as IDepartment;
        }

        /// <summary>
        /// Шаблон платежа
        /// </summary>
        public RRetailPaymentTemplate Template { get; private set; }

        /// <summary>
        /// Обслуживаемые валюты
        /// </summary>
        public ICurrencyCollection ServicingCurrencies
        {
            get { return RCurrencyCollection.CurrencyServicingCollection; }
        }

        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            if (EditMode == ViewModelEditMode.DeleteObject)
            {
                Template.Delete(provider);
                return;
            }
            Template.Save(provider);
            if (m_Activity.ResultTemplateID == null)
                m_Activity.ResultTemplateID = new QUARATOR.Core.NumberWrapper();
            m_Activity.ResultTemplateID.Value = Template.ID;
        }
    }
}
