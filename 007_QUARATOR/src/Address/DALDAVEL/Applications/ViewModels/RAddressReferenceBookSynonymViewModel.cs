/*
 * Lets the user attach address synonyms that have no reference book position to a chosen position
 * in the address reference book, then save them. The unassigned list is loaded once in
 * OnInitialize. The view supplies the selected synonyms and a position picked through
 * HierarhyPositionSelector. Picking a position rebuilds a single-path tree from the root down to
 * that element for display. AssignHierarhy_Click moves the selected synonyms into the private
 * AddressSynonymCollection, and validation, the OK command and saving all work from that
 * collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.View.Core;
using QUARATOR.Business.Address;
using QUARATOR.Business.Address.ReferenceBooks;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Unity.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Address.DALDAVEL.Applications.ViewModels
{
    internal class RAddressReferenceBookSynonymViewModel : RBaseEditablePhaseViewModel
    {
        #region Private fields
        /// <summary>
        /// Created on the first read of AssignHierarhyCommand and reused after that.
        /// </summary>
        private ICommand objAssignHierarhyCommand;

        private Boolean bEnabled;
        private RAddressSynonymCollection objNotAssignedObjects;
        private RAddressReferenceBookElement objSelectedHierarhyPositionElement;
        private RAddressReferenceBookElement objSelectedHierarhyPositionElement1;
        /// <summary>
        /// Cached top of the single-path tree built from the picked position; null means the tree
        /// is rebuilt on the next read.
        /// </summary>
        private RAddressReferenceBookElement objAddressReferenceBookRootElement;
        private RAddressReferenceBookCollection objHierarhyCollection;
        /// <summary>
        /// Set by the view. Its items are cast to RAddressSynonym in every loop, so an item of
        /// another type throws InvalidCastException.
        /// </summary>
        private IList objSelectedNotAssignedAddresses;
        /// <summary>
        /// Synonyms assigned in this session; this is the only collection that is validated and
        /// saved.
        /// </summary>
        private RAddressSynonymCollection objAddressSynonymCollection;
        private RNamedNullableValueListBase objHierarhyPositionSelectorParameterList;
        #endregion

        #region Constructors

        public RAddressReferenceBookSynonymViewModel(IActivity activity)
            : base(activity)
        {
        }

        #endregion

        #region Events
        protected override void OnInitialize()
        {
            // Turns on the base confirmation prompt, so pressing OK first asks the user the
            // QuestionTitleOnOk question.
            Enabled = true;
            this.UseStandardUserConfirmFramework = true;
            this.ConfirmQuestionOnOk = true;
            this.QuestionTitleOnOk = "Будут созданы синонимы. Продолжить?";
            // Loads the candidate synonyms once. After this, only AssignHierarhy_Click changes the
            // list, and it only removes entries.
            this.NotAssignedObjects = RAddressSynonymCollection.GetNotAssignedObject(33, 2, 1);

            base.OnInitialize();
        }
        #endregion

        #region Properties
        public ICommand AssignHierarhyCommand
        {
            get
            {
                if (objAssignHierarhyCommand == null)
                {
                    objAssignHierarhyCommand = new RDelegateCommand(AssignHierarhy_Click);
                }
                return objAssignHierarhyCommand;
            }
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
        /// Перечень синонимов
        /// </summary>
        public RAddressSynonymCollection NotAssignedObjects
        {
            get { return objNotAssignedObjects; }
            private set
            {
                objNotAssignedObjects = value;
                RaisePropertyChanged("NotAssignedObjects");
            }
        }
        /// <summary>
        /// Унифицированый код для выбора иерархической позиции
        /// </summary>
        public ITypicalOperation HierarhyPositionSelector
        {
            get
            {
                // Looked up on every read and not cached here.
                return RTypicalOperation.GetOperation(1286);
            }
        }
        /// <summary>
        /// Иерархическая позиция выбранных синонимов
        /// </summary>
        public RAddressReferenceBookElement SelectedHierarhyPositionElement
        {
            get { return objSelectedHierarhyPositionElement; }
            set
            {
                objSelectedHierarhyPositionElement = value;
                // A null value skips the flag but still runs the resets below.
                if (objSelectedHierarhyPositionElement != null)
                    objSelectedHierarhyPositionElement.DoNotLoadChilds = true;
                // Setting the root to null also clears HierarhyCollection in place, so the next
                // read of HierarhyCollection rebuilds it from the new position.
                this.AddressReferenceBookRootElement = null;
                // Forwarding to the second property stamps the position onto every currently
                // selected synonym.
                this.SelectedHierarhyPositionElement1 = objSelectedHierarhyPositionElement;
                
                RaisePropertyChanged("SelectedHierarhyPositionElement");
            }
        }
        /// <summary>
        /// Иерархическая позиция синонимов из смежного справочника
        /// </summary>
        public RAddressReferenceBookElement SelectedHierarhyPositionElement1
        {
            get { return objSelectedHierarhyPositionElement1; }
            set
            {
                objSelectedHierarhyPositionElement1 = value;
                // Uses the selection as it is at the moment of the call. Synonyms selected later
                // are not updated until a position is set again.
                foreach (RAddressSynonym item in this.SelectedNotAssignedAddresses)
                {
                    item.ReferenceBookElement = this.objSelectedHierarhyPositionElement1;
                }
                RaisePropertyChanged("SelectedHierarhyPositionElement1");
            }
        }
        /// <summary>
        /// Элемент иерархии, полученный для редактирования
        /// т.к. при отсутствии выбора иерархии преходит к коллекции синонимов
        /// </summary>
        public RAddressReferenceBookElement AddressReferenceBookRootElement
        {
            get
            {
                // Built only when the cache is empty and a position has been chosen.
                if (objAddressReferenceBookRootElement == null)
                {
                    if (SelectedHierarhyPositionElement != null)
                    {
                        RAddressReferenceBookElement tempAddressReferenceBookElement;
                        RAddressReferenceBookElement addressReferenceBookElement = this.SelectedHierarhyPositionElement;
                        // Walks up from the chosen element. Example: C under B under A gives
                        // B.Childs = [C], then A.Childs = [B], and A is cached as the root. Each
                        // ancestor's existing children are replaced, so only the path to the
                        // chosen element remains.
                        while (addressReferenceBookElement.ParentElement != null)
                        {
                            tempAddressReferenceBookElement = addressReferenceBookElement;
                            addressReferenceBookElement = addressReferenceBookElement.ParentElement;
                            addressReferenceBookElement.DoNotLoadChilds = true;
                            addressReferenceBookElement.Childs.Clear();
                            addressReferenceBookElement.Childs.Add(tempAddressReferenceBookElement);
                            objAddressReferenceBookRootElement = addressReferenceBookElement;
                        }
                    }
                }
                // If the chosen element has no parent, the loop never runs and this returns null,
                // which leaves HierarhyCollection empty.
                return this.objAddressReferenceBookRootElement;
            }
            private set
            {
                this.objAddressReferenceBookRootElement = value;
                RaisePropertyChanged("AddressReferenceBookRootElement");
                // Null makes the setter clear the existing collection rather than replace it, so
                // the next read refills it with the new root.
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
                // Refilled only when empty. A non-empty collection keeps its contents until the
                // root setter clears it.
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
        /// выбранные свободные синонимы
        /// </summary>
        public IList SelectedNotAssignedAddresses
        {
            get
            {
                // Defaults to an empty list, so loops over the selection never see null before the
                // view binds it.
                if (this.objSelectedNotAssignedAddresses == null)
                    this.objSelectedNotAssignedAddresses = new List<RAddressSynonym>();
                return this.objSelectedNotAssignedAddresses; 
            }
            set 
            {
                this.objSelectedNotAssignedAddresses = value;
                RaisePropertyChanged("SelectedNotAssignedAddresses");
            }
        }
        /// <summary>
        /// Коллекция синонимов
        /// </summary>
        private RAddressSynonymCollection AddressSynonymCollection
        {
            get
            {
                if (objAddressSynonymCollection == null)
                {
                    this.objAddressSynonymCollection = new RAddressSynonymCollection();
                }
                return this.objAddressSynonymCollection;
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
                    // Limits the position selector with one parameter, DirectoryAdressesType =
                    // 685, the same number AssignHierarhy_Click requires as TypeID.
                    objHierarhyPositionSelectorParameterList = new RNamedNullableValueList();
                    RNamedNullableValue objParameter = new RNamedNullableValue("DirectoryAdressesType", new NumberWrapper(685));
                    objHierarhyPositionSelectorParameterList.Add(objParameter);
                }
                return objHierarhyPositionSelectorParameterList;

            }
        }
        #endregion

        #region Private metods

        private void AssignHierarhy_Click()
        {
            // Both checks show an error and return before any synonym is touched.
            if (this.SelectedHierarhyPositionElement1 == null)
            {
                REnvironment.Current.ValidateResultForm.ShowErrors(new RGeneralException("TEXT", "Не выбрано местоположение"), null);
                return;
            }
            if (this.SelectedHierarhyPositionElement1.TypeID != 685)
            {
                REnvironment.Current.ValidateResultForm.ShowErrors(new RGeneralException("TEXT", "Создавать синонимы можно только для внутреннего справочника адресов"), null);
                return;
            }
            // Each selected synonym is marked New, bound to the position and added to the save
            // set.
            foreach (RAddressSynonym addressSynonym in this.SelectedNotAssignedAddresses)
            {
                addressSynonym.New = true;
                addressSynonym.ReferenceBookElement = this.SelectedHierarhyPositionElement1;
                this.AddressSynonymCollection.Add(addressSynonym);
            }
            // Removes from the unassigned list every synonym in the save set, including those
            // assigned in earlier rounds.
            foreach (RAddressSynonym item in this.AddressSynonymCollection)
            {
                this.NotAssignedObjects.Remove(item);
            }
            // Clears the chosen position. Through the setter, this also clears the root, the
            // displayed hierarchy and SelectedHierarhyPositionElement1.
            this.SelectedHierarhyPositionElement = null;
        }

        #endregion

        #region protected methods
        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            // Only synonyms assigned in this session are saved; NotAssignedObjects is not written.
            this.AddressSynonymCollection.Save(provider);
        }
        protected override void OnValidate()
        {
            base.OnValidate();
            // Stops at the first synonym without a position, so the error is reported once.
            foreach (RAddressSynonym item in this.AddressSynonymCollection)
            {
                if (item.ReferenceBookElement == null)
                {
                    SetError("TEXT", "Не выбрано местоположение");
                    break;
                }
            }
        }

        protected override bool OnCanOkCommand()
        {
            // OK is enabled only after at least one synonym has been assigned in this session.
            if (AddressSynonymCollection.Count() > 0)
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
