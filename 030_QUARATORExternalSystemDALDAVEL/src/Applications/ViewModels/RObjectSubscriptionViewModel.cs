/*
 * Backs a screen that edits the external-system subscriptions of one object, taken from the first
 * operation document in the script state. That object is built lazily with only its type and ID
 * set. Its external-system subscription collection is what the OK command checks and saves. OK is
 * available only while some item in that collection needs saving, and it confirms with a fixed
 * question set up in OnInitialize.
 */
using QUARATOR.Activity.Core;
using QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Common;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    public class RObjectSubscriptionViewModel : RBaseEditablePhaseViewModel
    {
        private bool? bEnable;
        private IObject objSubscribedObject;
        private ISubscribeObject objSubsObject;

        public RObjectSubscriptionViewModel(IActivity activity) : base(activity) 
        {
        }

        #region Editable properties
        public bool IsEnable
        {
            get
            {
                // Computed once and cached: false in New mode, true in every other mode.
                if (!bEnable.HasValue)
                {
                    RObjectSubscriptionActivity objActivity = Activity as RObjectSubscriptionActivity;
                    if (objActivity.WorkMode == WorkModeType.New)
                        bEnable = false;
                    else
                        bEnable = true;
                }
                return bEnable.Value;
            }
        }
        #endregion

        #region Calculatable properties
        public IObject SubscribedObject
        {
            get
            {
                if (objSubscribedObject == null)
                {
                    // The object is created from the base type and only its ID is assigned; it is
                    // not loaded here. If it implements ISubscribeObject, that reference is kept
                    // for SubscribedObjectName.
                    objSubscribedObject = RBusinessObjectFactory.Current.CreateObject(ScriptState.OperationDocuments[0].PrimaryObjectBaseTypeID);
                    objSubscribedObject.ID = ScriptState.OperationDocuments[0].PrimaryObjectID;
                    objSubsObject = objSubscribedObject as ISubscribeObject;

                    RaisePropertyChanged<IObject>(() => SubscribedObject);
                }

                return objSubscribedObject;
            }
        }

        private IExternalSystemSubscribeObjectCollection ExternalSystemsAvailableForSubscribe
        {
            get
            {
                return SubscribedObject.ExternalSystemSubscribeCollection;
            }
        }

        public string SubscribedObjectName
        {
            get
            {
                string result;
                // Reading SubscribedObject forces the lazy creation, so objSubsObject is already
                // set before the check below.
                IObject obj = SubscribedObject;
                if (objSubsObject == null)
                {
                    // For example, ID 15 with name "A" and metadata name "B" gives "15 - A (B)".
                    // Without metadata the result is just "15 - A".
                    result = SubscribedObject.ID + " - " + SubscribedObject.Name;
                    if (SubscribedObject.MetadataObject != null)
                        result = result + " (" + SubscribedObject.MetadataObject.Name + ")";
                }
                else
                    result = objSubsObject.Annotation;

                return result;
            }
        }

        public bool IsSpecificParametersExist
        {
            get
            {
                // True only for type IDs 8 and 613.
                if ((SubscribedObject.TypeID == 8) ||
                    (SubscribedObject.TypeID == 613))
                    return true;

                return false;
            }
        }
        #endregion

        #region Commands
        protected override void OnInitialize()
        {
            // These confirmation settings are set before base.OnInitialize runs.
            this.UseStandardUserConfirmFramework = true;
            this.ConfirmQuestionOnOk = true;
            this.QuestionTitleOnOk = "Сохранить изменения?";

            base.OnInitialize();
        }

        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            ExternalSystemsAvailableForSubscribe.Save(provider);
        }

        protected override bool OnCanOkCommand()
        {
            bool result = false;

            // Each item is cast to RExternalSystemSubscribeObject, so any item of another type
            // throws. The loop stops at the first item that needs saving, and an empty collection
            // leaves OK disabled.
            foreach (RExternalSystemSubscribeObject item in ExternalSystemsAvailableForSubscribe)
                if (item.NeedToSave)
                {
                    result = true;
                    break;
                }

            return result;
        }
        #endregion
    }
}
