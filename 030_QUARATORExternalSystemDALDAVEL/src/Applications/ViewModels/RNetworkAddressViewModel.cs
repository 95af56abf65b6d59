/*
 * Backs the screen for creating or editing one network address object. The constructor uses the
 * activity's work mode to either create a new object of the given type or fetch and load an
 * existing one, and it listens to that object's property changes until OnClose. The chosen
 * classifier selects the example text, input mask and validation pattern, and changing the
 * classifier clears the typed address. Choosing an owner takes two steps: an owner type is picked
 * from a filtered list, which enables the selector and chooses its typical operation, and the
 * selected object is then re-fetched through the factory under that type. The OK command either
 * saves the address or, in edit mode, deletes it, each with its own confirmation question.
 */
using System;
using System.Linq;
using QUARATOR.Activity.Core;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities;
using QUARATOR.ViewModel.Core;
using QUARATOR.XamlControls;
using QUARATOR.Core.Reporting;
using QUARATOR.ExternalSystem.DALDAVEL.Applications.Resources;
using QUARATOR.Business.ExternalSystem;
using WorkModeType = QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities.WorkModeType;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    public class RNetworkAddressViewModel : RBaseEditablePhaseViewModel
    {
        private RNetworkAddress objNetworkAddress;
        private bool? bIsEditable;
        private RStandardCollection objOwnerCollection;
        private RStandardCollectionItem objOwnerType;
        /// <summary>
        /// Built once by TypicalOperationParameterList and handed to the owner selection operation.
        /// </summary>
        private RNamedNullableValueListBase objTypicalOperationParameterList;

        private bool bEnabled;

        /// <summary>Конструктор экранной модели</summary>
        public RNetworkAddressViewModel(IActivity activity)
            : base(activity)
        {
            RNetworkAddressActivity objActivity = Activity as RNetworkAddressActivity;
            Enabled = true;
            this.UseStandardUserConfirmFramework = true;
            ConfirmQuestionOnOk = true;

            // Only New mode creates a fresh object flagged New. Every other mode reads
            // NetworkAddressID.Value, which throws if the ID is null, and then loads the existing
            // object.
            if (objActivity.WorkMode == WorkModeType.New)
            {
                objNetworkAddress = QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.CreateObject(objActivity.NetworkAddressTypeID) as RNetworkAddress;
                objNetworkAddress.New = true;
            }
            else
            {
                objNetworkAddress = QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.GetObject(objActivity.NetworkAddressID.Value, objActivity.NetworkAddressTypeID) as RNetworkAddress;
                objNetworkAddress.Load();
            }

            // This handler keeps the format properties in step with the classifier. OnClose
            // detaches it.
            objNetworkAddress.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(objNetworkAddress_PropertyChanged);
        }

        protected override void OnClose()
        {
            base.OnClose();

            // A new delegate with the same target and method equals the one added in the
            // constructor, so removing it detaches that handler and the business object stops
            // calling this view model.
            NetworkAddress.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(objNetworkAddress_PropertyChanged);
        }

        public RNetworkAddress NetworkAddress
        {
            get
            {
                return objNetworkAddress;
            }
        }

        public bool IsEditable
        {
            get
            {
                if (!bIsEditable.HasValue)
                {
                    // It is true in every work mode, New included. This drives both the OK
                    // command and the owner selector.
                    bIsEditable = true;
                }

                return bIsEditable.Value;
            }
        }

        public RStandardCollection ClassifierCollection
        {
            get
            {
                // Nothing is cached here: each read asks the pull for the collection again.
                return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.NetworkAddressClassifier);
            }
        }

        /// <summary>
        /// The example text is keyed by classifier ID, as the inline comments show. No classifier,
        /// or any other ID, gives an empty string.
        /// </summary>
        public string SampleNetworkAddress
        {
            get
            {
                if (NetworkAddress.Classifier == null)
                    return String.Empty;

                if (NetworkAddress.Classifier.ID == 1) //IP-адрес
                    return "Пример заполнения: 192.168.045.002";
                else if (NetworkAddress.Classifier.ID == 2) //MAC-адрес
                    return "Пример заполнения: 00:1B:FC:88:9D:65";
                else if (NetworkAddress.Classifier.ID == 3) //IP-адрес (диапазон)
                    return "Пример заполнения: 192.168.045.002-192.168.045.255";                                

                return String.Empty;
            }
        }

        /// <summary>
        /// Uses the same three classifier IDs as SampleNetworkAddress and NetworkAddressRegExp, so
        /// the mask, the example and the pattern always describe the same format.
        /// </summary>
        public string NetworkAddressMask
        {
            get
            {
                if (NetworkAddress.Classifier == null)
                    return String.Empty;

                if (NetworkAddress.Classifier.ID == 1) //IP-адрес
                    return "NNN{.}NNN{.}NNN{.}NNN";
                else if (NetworkAddress.Classifier.ID == 2) //MAC-адрес
                    return "XX{:}XX{:}XX{:}XX{:}XX{:}XX";
                else if (NetworkAddress.Classifier.ID == 3) //IP-адрес (диапазон)
                    return "NNN{.}NNN{.}NNN{.}NNN{-}NNN{.}NNN{.}NNN{.}NNN";

                return String.Empty;
            }
        }

        /// <summary>
        /// Each octet group accepts 0 to 255: "045" matches through [01]?\d\d?, "249" through
        /// 2[0-4]\d and "255" through 25[0-5]. The range form joins two such addresses with an
        /// escaped hyphen.
        /// </summary>
        public string NetworkAddressRegExp
        {
            get
            {
                if (NetworkAddress.Classifier == null)
                    return String.Empty;

                if (NetworkAddress.Classifier.ID == 1) //IP-адрес
                    return "([01]?\\d\\d?|2[0-4]\\d|25[0-5])\\.([01]?\\d\\d?|2[0-4]\\d|25[0-5])\\.([01]?\\d\\d?|2[0-4]\\d|25[0-5])\\.([01]?\\d\\d?|2[0-4]\\d|25[0-5])";
                else if (NetworkAddress.Classifier.ID == 2) //MAC-адрес
                    return "[0-9a-fA-F]{2}:[0-9a-fA-F]{2}:[0-9a-fA-F]{2}:[0-9a-fA-F]{2}:[0-9a-fA-F]{2}:[0-9a-fA-F]{2}";
                else if (NetworkAddress.Classifier.ID == 3) //IP-адрес (диапазон)
                    return "([01]?\\d\\d?|2[0-4]\\d|25[0-5])\\.([01]?\\d\\d?|2[0-4]\\d|25[0-5])\\.([01]?\\d\\d?|2[0-4]\\d|25[0-5])\\.([01]?\\d\\d?|2[0-4]\\d|25[0-5])\\-([01]?\\d\\d?|2[0-4]\\d|25[0-5])\\.([01]?\\d\\d?|2[0-4]\\d|25[0-5])\\.([01]?\\d\\d?|2[0-4]\\d|25[0-5])\\.([01]?\\d\\d?|2[0-4]\\d|25[0-5])";

                return String.Empty;
            }
        }

        public RStandardCollection OwnerCollection
        {
            get
            {
                // Built on first read and then cached for the life of the view model. It keeps
                // only the object types with ID 33 or 100, sorted by name.
                if (objOwnerCollection == null)
                {
                    var orderedCollection =
                    from entry in RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ObjectType)
                    where entry.ID == 33 || entry.ID == 100
                    orderby entry.Name
                    select entry;

                    objOwnerCollection = new RStandardCollection(orderedCollection);
                }

                return objOwnerCollection;
            }
        }

        public RStandardCollectionItem OwnerType
        {
            get
            {
                // Derived lazily from the current owner's TypeID. Once it is resolved or set, it
                // stays cached even if Owner changes later.
                if (objOwnerType == null && NetworkAddress.Owner != null)
                    objOwnerType = OwnerCollection.FindByID((int)NetworkAddress.Owner.TypeID);

                return objOwnerType;
            }
            set
            {
                objOwnerType = value;
                RaisePropertyChanged("OwnerType");
                // Both of these properties are computed from OwnerType, so the view must re-read
                // them whenever the owner type changes.
                RaisePropertyChanged("TypicalOperationOwnerSelect");
                RaisePropertyChanged("IsOwnerSelectorEnable");
            }
        }

        public QUARATOR.Business.TypeManager.ITypicalOperation TypicalOperationOwnerSelect
        {
            get
            {
                // Without an owner type there is no operation. Type 33 gets the branch-select
                // operation, and any other type, which in this list means 100, gets operation
                // 1336.
                if (OwnerType == null)
                    return null;

                if (OwnerType.ID == 33)
                    return QUARATOR.Business.TypeManager.RTypicalOperation.GetOperation(QUARATOR.Business.TypeManager.TypicalOperationSystemName.TypicalBranchSelect);

                return QUARATOR.Business.TypeManager.RTypicalOperation.GetOperation(1336L);
            }
        }

        public bool IsOwnerSelectorEnable
        {
            get
            {
                // IsEditable is always true, so in practice this is true exactly when an owner
                // type has been chosen.
                if (IsEditable == true && OwnerType != null)
                    return true;

                return false;
            }
        }

        public RNamedNullableValueListBase TypicalOperationParameterList
        {
            get
            {
                // Created once, with a single named boolean parameter set to true.
                if (objTypicalOperationParameterList == null)
                {
                    objTypicalOperationParameterList = new RNamedNullableValueList();
                    RNamedNullableValue objparameterRelationshipType = new RNamedNullableValue("ВыбиратьОбъект", new BoolWrapper(new bool?(true)));
                    objTypicalOperationParameterList.Add(objparameterRelationshipType);
                }

                return objTypicalOperationParameterList;
            }
        }

        public RObject Owner
        {
            get
            {
                return NetworkAddress.Owner;
            }
            set
            {
                // The selected object is fetched again by its ID under OwnerType's ID, so
                // OwnerType must already be set. The selector is enabled only once it is. Passing
                // null clears the owner.
                if (value != null)
                    NetworkAddress.Owner = QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.GetObject(value.ID, OwnerType.ID) as RObject;
                else
                    NetworkAddress.Owner = value;

                RaisePropertyChanged("Owner");
            }
        }

        public bool Enabled
        {
            get
            {
                return bEnabled;
            }
            set
            {
                bEnabled = value;
                RaisePropertyChanged("Enabled");
            }
        }

        private void objNetworkAddress_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // When the classifier changes, the three format properties are refreshed and the
            // address text is emptied, so text typed for the previous format is not kept under the
            // new mask and pattern.
            if (e.PropertyName == "Classifier")
            {
                RaisePropertyChanged("SampleNetworkAddress");
                RaisePropertyChanged("NetworkAddressMask");
                RaisePropertyChanged("NetworkAddressRegExp");

                NetworkAddress.NetworkAddress = String.Empty;
            }
        }
        
        /// <summary>
        /// Deletion is allowed only for an existing address opened in Edit mode.
        /// </summary>
        private bool IsCanDelete()
        {
            var activity = (RNetworkAddressActivity)this.Activity;
            if (activity.WorkMode == WorkModeType.Edit)
                return true;

            return false;
        }

        protected override bool OnCanOkCommand(object okCommandParam)
        {
            string commandText = okCommandParam as string;
            // The "delete" parameter goes to the delete check. Any other parameter, null included,
            // is treated as a save.
            if (commandText == "delete")
                return IsCanDelete();            

            return IsEditable;
        }

        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            string commandText = okCommandParam as string;
            // The flag is set both ways, so it always matches the command that triggered this
            // save.
            if (commandText == "delete")
                NetworkAddress.Deleted = true;
            else
                NetworkAddress.Deleted = false;

            NetworkAddress.Save(provider);
        }

        protected override void OnOkCommand(object param)
        {
            string commandText = param as string;
            // The title is set before base.OnOkCommand because the constructor turned on
            // ConfirmQuestionOnOk, so the confirmation shows the question that fits the command.
            if (commandText == "delete")
                this.QuestionTitleOnOk = "Удалить сетевой адрес?";
            else
                this.QuestionTitleOnOk = "Сохранить сетевой адрес?";

            base.OnOkCommand(param);
        }
    }
}
