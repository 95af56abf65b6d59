/*
 * Edits one element of the address reference book. It either loads an existing element from the
 * operation's first document or, when IsCreateNew is set, creates a new one of type
 * NewAddressReferenceBookElementType. The parent, country and level are chosen through bound
 * properties. Changing the parent or the country resets the cached root, and the next read of
 * AddressReferenceBookRootElement rebuilds a single-path tree from a root down to the element,
 * which HierarhyCollection exposes and VirtOnSave saves. Synonyms are shown as a filtered copy of
 * the element's collection, and the element can be deleted in a separate transaction that ends the
 * activity.
 */
using System;
using System.Windows.Input;
using System.Linq;
using System.Windows;
using System.Collections;
using System.Collections.Generic;
using QUARATOR.Activity.Core;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Unity.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Address;
using QUARATOR.Business.Address.ReferenceBooks;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Compliance.V2;
using QUARATOR.Business.Request;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.ValidationProcess;

namespace QUARATOR.Address.DALDAVEL.Applications.ViewModels
{
    public class RAddressReferenceBookViewModel : RBaseEditablePhaseViewModel
    {
        #region Private fields
        private ICommand objDeleteSynonymCommand;
        private ICommand objDeleteCommand;
        /// <summary>
        /// Created lazily by the AddressReferenceBookElement getter. The setter does nothing, so
        /// this stays the same object once it has been read.
        /// </summary>
        private RAddressReferenceBookElement objAddressReferenceBookElement;
        private Boolean bIsEditable;
        private Boolean bIsCreateNew;
        /// <summary>
        /// Cached level list; null forces a refilter on the next read.
        /// </summary>
        private RStandardCollection objLevels;

        private RAddressReferenceBookElement objAddressReferenceBookRootElement;
        private RAddressReferenceBookCollection objHierarhyCollection;
        /// <summary>
        /// A filtered copy that holds the element's synonyms without the deleted entries; it is not
        /// the element's own collection.
        /// </summary>
        private RAddressSynonymCollection objAddressSynonymCollection;

        private Boolean bEnabled;
        private RNamedNullableValueListBase objHierarhyPositionSelectorParameterList;
        private RAddressReferenceBookElement objSelectedHierarhyPositionElement;

        /// <summary>
        /// When IsCreateNew is true, this must hold a value before the element is first read,
        /// because the getter reads .Value.
        /// </summary>
        private decimal? nNewAddressReferenceBookElementType;
        private IList objSelectedSynonyms;
        #endregion

        #region Constructors
        public RAddressReferenceBookViewModel(IActivity activity)
            : base(activity)
        {
        }
        protected override void OnInitialize()
        {
            Enabled = true;
            // Turns on the confirmation prompt that is shown before OK completes.
            this.UseStandardUserConfirmFramework = true;
            this.ConfirmQuestionOnOk = true;
            this.QuestionTitleOnOk = "Сохранить элемент справочника?";
            
            base.OnInitialize();
        }
        #endregion

        #region Properties
        public ICommand DeleteSynonymCommand
        {
            get
            {
                if (objDeleteSynonymCommand == null)
                {
                    // The command's enabled state comes from CanDeleteSynonym.
                    objDeleteSynonymCommand = new RDelegateCommand(DeleteSynonym_Click, CanDeleteSynonym);
                }
                return objDeleteSynonymCommand;
            }
        }

        public ICommand DeleteCommand
        {
            get
            {
                if (objDeleteCommand == null)
                {
                    objDeleteCommand = new RDelegateCommand(DeleteElement_Click, CanDeleteElement);
                }
                return objDeleteCommand;
            }
        }
        /// <summary>
        /// Редактируемый элемент справочника адресов
        /// </summary>
        public RAddressReferenceBookElement AddressReferenceBookElement
        {
            get
            {
                if (objAddressReferenceBookElement == null)
                {
                    // IsCreateNew must be set before the first read. The result is cached, so
                    // later changes to the flag have no effect.
                    if (IsCreateNew)
                    {
                        objAddressReferenceBookElement = new RAddressReferenceBookElement();
                        // Convert.ToInt64 rounds the decimal to a whole number; for example, 685m
                        // gives 685.
                        objAddressReferenceBookElement.TypeID = Convert.ToInt64(NewAddressReferenceBookElementType.Value);
                        objAddressReferenceBookElement.New = true;
                        objAddressReferenceBookElement.Creator = ScriptState.User;
                    }
                    else
                    {
                        // Loads the primary object of the first operation document. The as-cast
                        // yields null for any other object type.
                        objAddressReferenceBookElement = RBusinessObjectFactory.Current.GetObject(this.ScriptState.OperationDocuments[0].PrimaryObjectID, this.ScriptState.OperationDocuments[0].PrimaryObjectTypeID) as RAddressReferenceBookElement;
                        objAddressReferenceBookElement.DoNotLoadChilds = true;
                    }
                }
                return objAddressReferenceBookElement;
            }
            set
            {

            }
        }
        /// <summary>
        /// Редактируемый элемент справочника адресов можно изменять
        /// </summary>
        public Boolean IsEditable
        {
            get
            {
                return this.bIsEditable;
            }
            set
            {
                this.bIsEditable = value;
                RaisePropertyChanged("IsEditable");
            }
        }
        /// <summary>
        /// Создание элемента справочника адресов
        /// </summary>
        public Boolean IsCreateNew
        {
            get
            {
                return this.bIsCreateNew;
            }
            set
            {
                this.bIsCreateNew = value;
                RaisePropertyChanged("IsCreateNew");
            }
        }
        /// <summary>
        /// Коллекция стран
        /// </summary>
        public ICountryCollection Countries
        {
            get { return RCountryCollection.CountryCollection; }
        }
        /// <summary>
        /// Коллекция уровней иерархии
        /// </summary>
        public RStandardCollection Levels
        {
            get
            {
                if (objLevels == null)
                {
                    objLevels = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.AddressReferenceBookLevels);
                    if (this.AddressReferenceBookElement.ParentElement != null)
                    {
                        // The list is narrowed only when the parent has a level. For a parent
                        // level ID of 2, only levels with an ID of 3 and above remain.
                        if (this.AddressReferenceBookElement.ParentElement.Level != null)
                            objLevels = new RStandardCollection(objLevels.Where(entry => entry.ID > this.AddressReferenceBookElement.ParentElement.Level.ID));
                    }
                }
                return this.objLevels;
            }
            private set
            {
                this.objLevels = value;
                RaisePropertyChanged("Levels");
            }
        }
        /// <summary>
        /// Элемент иерархии, полученный для редактирования
        /// т.к. при отсутствии выбора иерархии создаётся новый элемент, который 
        /// не оказывается в данной коллекции
        /// </summary>
        public RAddressReferenceBookElement AddressReferenceBookRootElement
        {
            get
            {
                // Built once per reset; ResetHierarhy sets it back to null.
                if (objAddressReferenceBookRootElement == null)
                {
                    RAddressReferenceBookElement tempAddressReferenceBookElement;
                    // Reading the property initializes objAddressReferenceBookElement before the
                    // field is used directly below.
                    RAddressReferenceBookElement addressReferenceBookElement = this.AddressReferenceBookElement;
                    // Same upward walk as for a chosen position: C under B under A yields A.Childs
                    // = [B] and B.Childs = [C], with A cached. Siblings along the path are dropped
                    // from the loaded children.
                    while (addressReferenceBookElement.ParentElement != null)
                    {
                        tempAddressReferenceBookElement = addressReferenceBookElement;
                        addressReferenceBookElement = addressReferenceBookElement.ParentElement;
                        addressReferenceBookElement.DoNotLoadChilds = true;
                        addressReferenceBookElement.Childs.Clear();
                        addressReferenceBookElement.Childs.Add(tempAddressReferenceBookElement);
                        objAddressReferenceBookRootElement = addressReferenceBookElement;
                    }
                    // Reached only when the element has no parent. The element is placed under the
                    // stored root of its type, or under a new unsaved root with the element's
                    // TypeID when GetRootElement returns null.
                    if (objAddressReferenceBookRootElement == null)
                    {
                        objAddressReferenceBookRootElement = RAddressReferenceBookElement.GetRootElement((decimal)this.objAddressReferenceBookElement.TypeID);
                        if (objAddressReferenceBookRootElement == null)
                        {
                            objAddressReferenceBookRootElement = new RAddressReferenceBookElement();
                            objAddressReferenceBookRootElement.TypeID = this.objAddressReferenceBookElement.TypeID;
                            objAddressReferenceBookRootElement.New = true;
                            objAddressReferenceBookRootElement.Creator = ScriptState.User;
                            objAddressReferenceBookRootElement.Name = "Внутренний справочник адресов";
                        }
                        objAddressReferenceBookRootElement.DoNotLoadChilds = true;
                        objAddressReferenceBookRootElement.Childs.Add(this.objAddressReferenceBookElement);
                        // Linking in both directions makes ParentElement non-null, so validation's
                        // parent check passes once this getter has run.
                        this.objAddressReferenceBookElement.ParentElement = objAddressReferenceBookRootElement;
                    }
                }
                return this.objAddressReferenceBookRootElement;
            }
            private set
            {
                this.objAddressReferenceBookRootElement = value;
                RaisePropertyChanged("AddressReferenceBookRootElement");
                // Null clears HierarhyCollection in place, so its next read refills it with the
                // rebuilt root.
                this.HierarhyCollection = null;
            }
        }
        /// <summary>
        /// Иерархия для получения
        /// </summary>
        public RAddressReferenceBookCollection HierarhyCollection
        {
            get
            {
                if (objHierarhyCollection == null)
                    objHierarhyCollection = new RAddressReferenceBookCollection();
                // Refilled only when empty, which happens after the root setter has cleared it.
                if (objHierarhyCollection.Count == 0)
                {
                    if (AddressReferenceBookRootElement != null)
                    {
                        objHierarhyCollection.Add(AddressReferenceBookRootElement);
                    }
                }
                return this.objHierarhyCollection;
            }
            private set
            {
                if (value != null)
                    this.objHierarhyCollection = value;
                else
                {
                    if (this.objHierarhyCollection != null)
                        this.objHierarhyCollection.Clear();
                }
                RaisePropertyChanged("HierarhyCollection");
            }
        }
        /// <summary>
        /// Коллекция синонимов
        /// </summary>
        public RAddressSynonymCollection AddressSynonymCollection
        {
            get
            {
                if (objAddressSynonymCollection == null)
                {
                    // Copies only the synonyms not marked Deleted, so the flags set by
                    // DeleteSynonym_Click hide those entries once this cache is reset.
                    this.objAddressSynonymCollection = this.AddressReferenceBookElement.SynonymCollection;
                    var signleObjectCollection = this.objAddressSynonymCollection.Where(entry => !entry.Deleted);
                    objAddressSynonymCollection = new RAddressSynonymCollection(signleObjectCollection);
                }
                return this.objAddressSynonymCollection;
            }
            private set
            {
                this.objAddressSynonymCollection = value;
                RaisePropertyChanged("AddressSynonymCollection");
            }
        }
        /// <summary>
        /// Унифицированый код для выбора иерархической позиции
        /// </summary>
        public ITypicalOperation HierarhyPositionSelector
        {
            get { return RTypicalOperation.GetOperation(1286L); }
        }
        /// <summary>
        /// Можно редактировать
        /// </summary>
        public Boolean Enabled
        {
            get { return bEnabled; }
            set
            {
                bEnabled = value;
                RaisePropertyChanged("Enabled");
            }
        }
        /// <summary>
        /// Список параметров для получения иерархии
        /// </summary>
        public RNamedNullableValueListBase HierarhyPositionSelectorParameterList
        {
            get
            {
                if (objHierarhyPositionSelectorParameterList == null)
                {

                    objHierarhyPositionSelectorParameterList = new RNamedNullableValueList();
                    RNamedNullableValue objParameter = new RNamedNullableValue("DirectoryAdressesType", new NumberWrapper(685));
                    objHierarhyPositionSelectorParameterList.Add(objParameter);
                    // The second parameter carries the element's country ID, or an empty
                    // NumberWrapper when no country is set.
                    objParameter = new RNamedNullableValue("Страна", AddressReferenceBookElement.Country == null ? new NumberWrapper() : new NumberWrapper(this.AddressReferenceBookElement.Country.ID));
                    objHierarhyPositionSelectorParameterList.Add(objParameter);
                }
                else
                {
                    // Later reads only refresh the country value. The Country setter raises a
                    // change for this property so that the view triggers this read.
                    this.objHierarhyPositionSelectorParameterList["Страна"].Value = this.AddressReferenceBookElement.Country == null
                                ? new NumberWrapper() : new NumberWrapper(this.AddressReferenceBookElement.Country.ID);
                }
                return objHierarhyPositionSelectorParameterList;

            }
        }
        /// <summary>
        /// Иерархическая позиция
        /// </summary>
        public RAddressReferenceBookElement SelectedHierarhyPositionElement
        {
            get { return objSelectedHierarhyPositionElement; }
            set
            {
                objSelectedHierarhyPositionElement = value;
                objSelectedHierarhyPositionElement.DoNotLoadChilds = true;
                // Re-parents the edited element and copies the parent's country. The cached root
                // and levels are then dropped so both are recomputed for the new parent.
                this.AddressReferenceBookElement.ParentElement = objSelectedHierarhyPositionElement;
                this.AddressReferenceBookElement.Country = objSelectedHierarhyPositionElement.Country;
                this.ResetHierarhy();
                // Null makes the Levels getter refilter against the new parent's level.
                this.Levels = null;
                RaisePropertyChanged("SelectedHierarhyPositionElement");
                // The country changed through the parent, so the view is told to re-read it.
                RaisePropertyChanged("Country");
            }
        }
        /// <summary>
        /// Страна элемента справочника
        /// </summary>
        public RCountry Country
        {
            get {
                // Reading Country fills in RCountry.ResidentCountry when none is set, so the
                // element gets a country as soon as the view binds this property.
                if (this.AddressReferenceBookElement.Country == null)
                {
                    this.AddressReferenceBookElement.Country = RCountry.ResidentCountry;
                }
                return this.AddressReferenceBookElement.Country; }
            set {
                this.AddressReferenceBookElement.Country = value;
                // Clearing the parent means the next root read takes the no-parent branch and
                // places the element directly under its type's root.
                this.AddressReferenceBookElement.ParentElement = null;
                this.ResetHierarhy();
                RaisePropertyChanged("Country");
                RaisePropertyChanged("HierarhyPositionSelectorParameterList");
            }
        }
        /// <summary>
        /// Тип создаваемого региона
        /// </summary>
        public decimal? NewAddressReferenceBookElementType
        {
            get { return this.nNewAddressReferenceBookElementType; }
            set { this.nNewAddressReferenceBookElementType = value; }
        }
        /// <summary>
        /// выбранные текущие синонимы
        /// </summary>
        public IList SelectedSynonyms
        {
            get
            {
                if (this.objSelectedSynonyms == null)
                    this.objSelectedSynonyms = new List<RAddressSynonym>();
                return this.objSelectedSynonyms; 
            }
            set 
            {
                this.objSelectedSynonyms = value;
                RaisePropertyChanged("SelectedSynonyms");
            }
        }
        #endregion

        private void ResetHierarhy()
        {
            // Clearing the root also clears HierarhyCollection. Raising
            // AddressReferenceBookElement tells the view to re-read the edited element.
            AddressReferenceBookRootElement = null;
            RaisePropertyChanged("AddressReferenceBookElement");
        }
        #region Protected methods

        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            // Saves from the top of the built tree rather than the element alone. Reading the root
            // here builds it if the cache was reset.
            this.AddressReferenceBookRootElement.Save(provider);
        }

        protected override void OnValidate()
        {
            base.OnValidate();
            // The checks do not stop at the first failure; each failing rule adds its own error.
            if (String.IsNullOrEmpty(this.AddressReferenceBookElement.Name))
            {
                SetError("TEXT", "Не задано наименование элемента справочника адресов");
            }
            // The or short-circuits, so this check does not build the root when the parent is
            // null.
            if (this.AddressReferenceBookElement.ParentElement == null || this.AddressReferenceBookRootElement == null)
            {
                SetError("TEXT", "Не выбрано местоположении в иерархии");
            }
            if (this.AddressReferenceBookElement.Level == null)
            {
                SetError("TEXT", "Не выбран уровень иерархии");
            }
            if (this.AddressReferenceBookElement.Country == null)
            {
                SetError("TEXT", "Не выбрана страна");
            }
            // Reading the root here builds it when needed. The check fails when the parent chain
            // leads to a root with a different TypeID than the element.
            if (this.AddressReferenceBookRootElement.TypeID != this.AddressReferenceBookElement.TypeID)
            {
                SetError("TEXT", "Для элемента справочника адресов выбрано местоположение в иерархии из смежного справочника адресов");
            }
            try
            {
                // RGeneralException errors from CheckHierarhy are copied into this form's errors
                // one by one. Other exception types are not caught here.
                this.AddressReferenceBookElement.CheckHierarhy();
            }
            catch (RGeneralException ex)
            {
                foreach (IError errors in ex.ErrorCollection)
                {
                    SetError(errors.Code, errors.Parameters);
                }
            }
        }
        protected override bool OnCanOkCommand()
        {
            // OK depends only on IsEditable, which is never set inside this class.
            return IsEditable;
        }
        #endregion

        #region Private metods
        private void DeleteSynonym_Click()
        {
            
            // Looks each selected synonym up by ID in the element's own collection and flags that
            // entry Deleted. An ID that is not found is skipped.
            foreach (RAddressSynonym item in this.SelectedSynonyms)
            {
                RAddressSynonym synonymFinded = this.AddressReferenceBookElement.SynonymCollection.FindByID(item.ID);
                if (synonymFinded != null)
                    synonymFinded.Deleted = true;
            }
            // Setting null raises a change, so the view re-reads the list, which is rebuilt
            // without the flagged synonyms.
            this.AddressSynonymCollection = null;
        }

        private void DeleteElement_Click()
        {
            IMessageBoxService messafeBoxService = ServiceLocator.Instance.Resolve<IMessageBoxService>();
            if (messafeBoxService.Show("Будет удален выбранный элемент и все дочерние. Продолжить?", "Внимание", MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Question) == MessageBoxServiceResult.Yes)
            {
                // The provider is disposed at the end of the using block. The lock keeps out other
                // code that locks the same provider instance during the transaction.
                using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    lock (provider)
                    {
                        try
                        {
                            // The deletion is saved at once in its own transaction, separate from
                            // the OK and save path.
                            provider.BeginTransaction(this.ScriptState);
                            this.AddressReferenceBookElement.Deleted = true;
                            this.AddressReferenceBookElement.Save(provider);
                            provider.Commit();
                        }
                        catch (Exception ex)
                        {
                            // Errors are captured before the rollback, and the rollback runs only
                            // if the transaction is still active.
                            RErrorCollection errors = new RErrorCollection(ex);
                            if (provider.IsTransactionActive)
                            {
                                provider.Rollback();
                            }
                            REnvironment.Current.ValidateResultForm.ShowErrors(errors);
                        }
                    }
                }
                // The activity ends after the attempt whether the save succeeded or failed.
                // Answering No leaves everything unchanged.
                this.Activity.Terminate();
            }

        }

        /// <summary>
        /// True only for an existing, editable element that has at least one synonym selected.
        /// </summary>
        private bool CanDeleteSynonym()
        {
            if (!IsCreateNew)
            {
                if (IsEditable)
                    if(SelectedSynonyms.Count > 0)
                        return true;
            }
            return false;
        }

        /// <summary>
        /// Deleting is offered only for an existing, editable element.
        /// </summary>
        private bool CanDeleteElement()
        {
            if (!IsCreateNew)
                if (IsEditable)
                    return true;
            return false;
        }
        #endregion
    }
}
