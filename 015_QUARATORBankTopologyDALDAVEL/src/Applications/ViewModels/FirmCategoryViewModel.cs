/*
 * Shows, creates or edits one firm category inside an operation phase. WorkMode decides whether
 * the category is built new or loaded from the first operation document. Category loads lazily on
 * first read and subscribes to the object's PropertyChanged, so a change of PaySystem makes
 * GroupCollection reload the floor limit groups for the new payment system. Saving goes through
 * the base OK flow: OnCanOkCommand enables OK only when the category has unsaved changes, and
 * VirtOnSave writes it with the supplied provider. ViewFloorLimitCommand starts the floor limit
 * operation as a child. When that child ends, the group list is reloaded and the remembered group
 * code is written back to the category.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Text;
using System.Windows;
using System.Windows.Input;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Legal;
using QUARATOR.Business.Money;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Event;
using QUARATOR.Core.Security;

using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;



namespace QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// WorkMode must be set before Category is first read, because the getter chooses once between
    /// creating and loading and then caches the result.
    /// </summary>
    public class FirmCategoryViewModel : RBaseEditablePhaseViewModel
    {
        #region Public Types
        /// <summary>
        /// Readed makes IsReadOnly true. Created makes the Category getter build a new object
        /// instead of loading one.
        /// </summary>
        public enum WorkModesFirmCategory
        {
            [DisplayString("Просмотр")]
            Readed,     // Просмотр
            [DisplayString("Создание")]
            Created,    // Создание
            [DisplayString("Редактирование")]
            Edited      // Редактирование
        }
        #endregion

        /// <summary>
        /// Identifies the typical operation that ViewFloorLimitCommand starts; the same ID is
        /// checked for the user's rights when the view model is constructed.
        /// </summary>
        const long FloorLimitViewOperationId = 2386;

        public FirmCategoryViewModel(IActivity activity)
            : base(activity)
        {
            this.Title = this.ScriptState.BankOperation.TypicalOperation.Name;
            this.ErrorCollection.Clear();
            this.UseStandardUserConfirmFramework = true;
            this.ConfirmQuestionOnOk = true;
            this.QuestionTitleOnOk = "Сохранить изменения в Категории фирмы?";
            // The right to view floor limits is read once here and cached, so the command's
            // enabled state stays as it was at construction.
            _setViewFloorLimitCommandCanExecute();
        }

        public bool IsDebugMode
        {
            get { return REnvironment.Current.IsDebug; }
        }

        /// <summary>
        /// Defaults to Readed, so a view model whose mode is never set is read-only and loads an
        /// existing category.
        /// </summary>
        WorkModesFirmCategory _workMode = WorkModesFirmCategory.Readed;

        public WorkModesFirmCategory WorkMode
        {
            get { return _workMode; }
            set { _workMode = value; }
        }

        /// <summary>
        /// In Edited mode with category code 5 and name X this yields "Редактирование. Категория 5
        /// - "X"". In Created mode only the prefix is returned. Reading Category here triggers its
        /// lazy creation or load.
        /// </summary>
        public string Caption
        {
            get
            {
                StringBuilder sb = new StringBuilder(); 
                switch (WorkMode)
                {
                    case WorkModesFirmCategory.Created:
                        sb.Append("Создание новой категории фирм. ");
                        break;
                    case WorkModesFirmCategory.Edited:
                        sb.Append("Редактирование. ");
                        break;
                    case WorkModesFirmCategory.Readed:
                        sb.Append("Просмотр. ");
                        break;
                    default:
                        break;
                }
                if (Category != null && WorkMode != WorkModesFirmCategory.Created)
                {
                    sb.Append(string.Format("Категория {0} - \"{1}\"", this.Category.Code, this.Category.Name));
                }
                return sb.ToString();
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return WorkMode == WorkModesFirmCategory.Readed;
            }
        }

        RFirmCategory _firmCategory = null;

        public RFirmCategory Category
        {
            get
            {
                // The first read creates or loads the object. A failed load terminates the
                // activity and leaves the field null, so the next read tries the load again.
                if (_firmCategory == null)
                {
                    if (WorkMode == WorkModesFirmCategory.Created)
                    {
                        _firmCategory = _InitNewCategory();
                    }
                    else
                    {
                        _firmCategory = _LoadCategoryFromSS();
                        if (_firmCategory == null) Activity.Terminate();
                    }
                    // The handler is attached only to a real object, so that a PaySystem change
                    // can refresh GroupCollection.
                    if(_firmCategory!=null)
                        _firmCategory.PropertyChanged += new PropertyChangedEventHandler(_firmCategory_PropertyChanged);
                }
                return _firmCategory;
            }
            set
            {
                // The handler moves from the old object to the new one, so the replaced category
                // no longer raises GroupCollection notifications here.
                if (_firmCategory != value)
                {
                    if(_firmCategory!=null)
                        _firmCategory.PropertyChanged -= new PropertyChangedEventHandler(_firmCategory_PropertyChanged);
                    _firmCategory = value;
                    if(_firmCategory!=null)
                        _firmCategory.PropertyChanged += new PropertyChangedEventHandler(_firmCategory_PropertyChanged);
                    RaisePropertyChanged(() => Category);
                    RaisePropertyChanged(() => Caption);
                }
            }
        }

        void _firmCategory_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Only PaySystem matters here: when bindings re-read GroupCollection, it compares
                // its cached pay system with the category's and reloads on mismatch.
                case "PaySystem":
                    NotifyPropertyChanged(() => GroupCollection);
                    break;
            }
        }

        /// <summary>
        /// Loads the category whose ID is the PrimaryObjectID of the first operation document. Any
        /// exception during the load is shown in an error box and null is returned, and the
        /// Category getter answers a null by terminating the activity.
        /// </summary>
        RFirmCategory _LoadCategoryFromSS()
        {
            RFirmCategory firmCategory = null;
            try
            {
                firmCategory = new RFirmCategory();
                firmCategory.ID = ScriptState.OperationDocuments[0].PrimaryObjectID;
                firmCategory.Load();
            }
            catch (Exception)
            {
                firmCategory = null;
                string errmes = string.Format("Ошибка чтения категории фирм ИД = {0}", ScriptState.OperationDocuments[0].PrimaryObjectID);
                MessageBox.Show(errmes, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            return firmCategory;
        }

        RFirmCategory _InitNewCategory()
        {
            RFirmCategory firmCategory = new RFirmCategory();
            firmCategory.New = true;
            // A new category starts with the first pay system in the list. An empty list makes
            // this index throw ArgumentOutOfRangeException.
            firmCategory.PaySystem = PaySysCollection[0];
            return firmCategory;
        }

        RFloorLimitGroupCollection _groupCollection = null;

        /// <summary>
        /// Caches the groups by pay system. If the category moves from pay system A to B, the
        /// cached A collection no longer matches, so a new one is built and loaded for B. A null
        /// category gives null.
        /// </summary>
        public RFloorLimitGroupCollection GroupCollection
        {
            get
            {
                if (Category == null)
                {
                    _groupCollection = null;
                }
                else if (_groupCollection == null || _groupCollection.PaySystem != Category.PaySystem)
                {
                    _groupCollection = new RFloorLimitGroupCollection(this.Category.PaySystem);
                    _groupCollection.Load();
                }
                return _groupCollection;
            }
        }

        RPaySysCollection _paySysCollection = null;

        /// <summary>
        /// Loaded from the database once per view model, on first read.
        /// </summary>
        public RPaySysCollection PaySysCollection
        {
            get
            {
                if (_paySysCollection == null)
                {
                    _paySysCollection = new RPaySysCollection();
                    _paySysCollection.Load();
                }
                return _paySysCollection;
            }
        }
        
        /// <summary>
        /// Reacts only to modification events of object type 1163 that include this category's ID.
        /// It reloads the category, drops the cached groups so they are reloaded, and refreshes the
        /// category's floor limit group. The base handler runs for every event.
        /// </summary>
        protected override void OnEvent(IEvent e)
        {
            if (e.EventType == REventType.ObjectModified && e.ObjectTypeID == 1163)
            {
                foreach (IEventObject eo in e.Objects)
                {
                    if (eo.ObjectID == this.Category.ID)
                    {
                        this.Category.Load();
                        _groupCollection = null;
                        NotifyPropertyChanged(() => GroupCollection);
                        this.Category.RefreshFloorLimitGroup();
                        break;
                    }
                }
            }
            base.OnEvent(e);
        }

        protected override bool OnCanOkCommand()
        {
            bool r = base.OnCanOkCommand();
            // OK needs both the base's approval and a category with unsaved changes.
            r = r && this.Category != null && this.Category.NeedToSave;
            
            return r;
        }

        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            if (this.Category != null)
            {
                // The category is saved with the same provider before the base save runs.
                this.Category.Save(provider);
            }
            base.VirtOnSave(provider, okCommandParam);
        }

        protected override void OnClose()
        {
            this.ErrorCollection.Clear();
            base.OnClose();
        }
        /// <summary>
        /// Holds the category's floor limit group code, captured when the floor limit operation is
        /// launched. It is written back to the category when the child activity ends. If the
        /// category has no code at launch, the earlier value is kept.
        /// </summary>
        string grpCode = string.Empty;

        ICommand _ViewFloorLimitCommand = null;
        public ICommand ViewFloorLimitCommand
        {
            get
            {
                if (_ViewFloorLimitCommand == null)
                {
                    _ViewFloorLimitCommand = new RDelegateCommand(ViewFloorLimitCommandExecute, ViewFloorLimitCommandCanExecute);
                }
                return _ViewFloorLimitCommand;
            }
        }

        /// <summary>
        /// Set only by _setViewFloorLimitCommandCanExecute. It is true only when the operation
        /// exists and the user has the right to it.
        /// </summary>
        bool _viewFloorLimitCommandCanExecute = false;

        void _setViewFloorLimitCommandCanExecute()
        {
            ITypicalOperation floorLimit = RTypicalOperation.GetOperation(FloorLimitViewOperationId);
            _viewFloorLimitCommandCanExecute = ((floorLimit != null) && floorLimit.HasRight);
        }

        bool ViewFloorLimitCommandCanExecute(object o)
        {
            return _viewFloorLimitCommandCanExecute;
        }

        private void ViewFloorLimitCommandExecute(object obj)
        {
            if (this.Category != null && !string.IsNullOrEmpty(Category.FloorLimitGroupCode))
            {
                grpCode = Category.FloorLimitGroupCode;
            }
            RNamedNullableValueList parameters = new RNamedNullableValueList();
            // The mode parameter is 1 for Edited or Created and 0 for Readed, so the child opens
            // editable only when this view model is editable.
            parameters.Add(new RNamedNullableValue("РежимРаботы", new NumberWrapper((this.WorkMode == WorkModesFirmCategory.Edited || this.WorkMode == WorkModesFirmCategory.Created) ? 1m : 0m)));
            parameters.Add(new RNamedNullableValue("ПлатежнаяСистема", new StringWrapper(this.Category.PaySystem)));
            // The end of this child is handled in OnChildModalActivityTerminate.
            this.OperationEngineHelper.StartServiceBankOperation(this, FloorLimitViewOperationId, parameters);
        }

        /// <summary>
        /// After any modal child ends, the cached groups are dropped and re-read, since the child
        /// may have changed them. Then the captured group code, if any, is put back on the
        /// category.
        /// </summary>
        protected override void OnChildModalActivityTerminate(IActivity activity)
        {
            _groupCollection = null;
            NotifyPropertyChanged(() => GroupCollection);
            if (this.Category!=null && !string.IsNullOrEmpty(grpCode))
            {
                this.Category.FloorLimitGroupCode = grpCode;
            }
        }
    }
}
