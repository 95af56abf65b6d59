/*
 * Backs the dialog that moves the address reference book elements the activity loaded under a
 * newly chosen parent. OnInitialize records the level those elements share in EditingLevel.
 * AvailableLevels and the selector parameter list are built from that level on first read and then
 * cached. Choosing a position through SelectedHierarhyPositionElement clears the cached root and
 * display collection, and the root getter then rebuilds a single branch from the selection upward.
 * OnValidate checks the choice, and VirtOnSave gives every element the new parent, restoring the
 * old parents if the save throws.
 */
using System;

using System;
using System.Linq;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Activity.Core;
using QUARATOR.Collection;
using QUARATOR.Business.Address.ReferenceBooks;
using QUARATOR.CommonInterfaces.References;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.View.Core;
using QUARATOR.Interfaces;
namespace QUARATOR.Address.DALDAVEL.Applications.ViewModels

{
	/// <summary>
	/// Модель представления операции элемента справочника адресов
	/// </summary>
    internal class RAddressReferenceBookChangeHierarhyViewModel : RBaseEditablePhaseViewModel
    {
		#region Поля и свойства

        /// <summary>
        /// Null until OnInitialize reads the first element.
        /// </summary>
        private decimal? nEditingLevel;

        private RStandardCollection objAvailableLevels;
        private RAddressReferenceBookCollection objAddressReferenceBookCollection;

        public RAddressReferenceBookChangeHierarhyViewModel(IActivity activity) : base(activity) { }

        protected override void OnInitialize()
        {
            Enabled = true;
            // With these settings, pressing OK asks the question in QuestionTitleOnOk before going
            // on.
            UseStandardUserConfirmFramework = true;
            ConfirmQuestionOnOk = true;
            QuestionTitleOnOk =
                "Выбранные элементы, а, также, дочерние, по отношению к ним, будут перемещены на новое место в иерархии. Продолжить?";

            base.OnInitialize();

            // The first element fixes the level and any later element on a different level raises
            // the error. For example, levels 3, 3, 4 fail on the third element.
            foreach (RAddressReferenceBookElement oElement in AddressReferenceBookCollection)
            {
                if (EditingLevel == null)
                    EditingLevel = (Decimal)oElement.Level.ID;

                if (EditingLevel != (decimal)oElement.Level.ID)
                {
                    ScriptState.AddError("TEXT", "Допустимо перемещать по иерархии только элементы, находящиеся на одном уровне");
                    Activity.Terminate();
                }
            }
        }

        /// <summary>
        /// Уровень редактируемого элемента
        /// </summary>
        private decimal? EditingLevel
        {
            get { return nEditingLevel; }
            set { nEditingLevel = value; }
        }

        /// <summary>
        /// Доступные варианты положения в иерархии
        /// </summary>
        private RStandardCollection AvailableLevels
        {
            get
            {
                if (objAvailableLevels == null)
                {
                    // The full level list is read from the pool first, then replaced by a filtered
                    // copy.
                    objAvailableLevels = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.AddressReferenceBookLevels);

                    // Keeps only levels above the edited one, that is with a smaller ID. For
                    // example, EditingLevel 4 keeps IDs below 4. If EditingLevel is still null,
                    // the lifted comparison is false for every entry and the list comes out empty.
                    objAvailableLevels = new RStandardCollection(objAvailableLevels.Where(entry => (decimal)entry.ID < EditingLevel));
                }

                return objAvailableLevels;
            }
            set { objAvailableLevels = value; }
        }

        /// <summary>
        /// Набор элементов справочника адресов
        /// </summary>
        public RAddressReferenceBookCollection AddressReferenceBookCollection
        {
            get
            {
                // Created once and never replaced, so the activity and OnInitialize work on the
                // same instance.
                if (objAddressReferenceBookCollection == null)
                {
                    objAddressReferenceBookCollection = new RAddressReferenceBookCollection();
                }
                return objAddressReferenceBookCollection;
            }
        }

        /// <summary>
        /// Справочник выбора позиции в иерархии
        /// </summary>
        public ITypicalOperation HierarhyPositionSelector
        {
            get
            {
                // Nothing is cached here; each read calls GetOperation again.
                return RTypicalOperation.GetOperation(1286);
            }
        }

        private bool bEnabled;
        /// <summary>
        /// Состояние доступности элементов
        /// </summary>
        public bool Enabled
        {
            get { return bEnabled; }
            set 
            { 
                bEnabled = value;
                RaisePropertyChanged("Enabled");
            }
        }

        private RNamedNullableValueListBase objHierarhyPositionSelectorParameterList;

        /// <summary>
        /// Набор параметров запроса выбора позиции в иерархии
        /// </summary>
        public RNamedNullableValueListBase HierarhyPositionSelectorParameterList
        {
            get
            {
                // Built once, so the level filter in effect at the first read stays fixed for
                // later reads.
                if (objHierarhyPositionSelectorParameterList == null)
                {
                    RNamedNullableValue oParam;
                    string sLevels = string.Empty;
                    objHierarhyPositionSelectorParameterList = new RNamedNullableValueList();
                    // Тип справочника адресов
                    oParam = new RNamedNullableValue("DirectoryAdressesType", new NumberWrapper(685));
                    objHierarhyPositionSelectorParameterList.Add(oParam);
                    // Допустимые уровни иерархических позиций в справочнике
                    foreach (RStandardCollectionItem item in AvailableLevels)
                    {
                        // Joins the level IDs with commas, for example IDs 1, 2 and 3 give
                        // "1,2,3". No available levels gives an empty string.
                        if (string.IsNullOrEmpty(sLevels))
                            sLevels = item.ID.ToString();
                        else
                            sLevels += "," + item.ID.ToString();
                    }
                    // Уровни иерархии
                    oParam = new RNamedNullableValue("УровеньИерархии", new StringWrapper(sLevels));
                    objHierarhyPositionSelectorParameterList.Add(oParam);
                }
                return objHierarhyPositionSelectorParameterList;
            }
        }

        private RAddressReferenceBookElement objAddressReferenceBookRootElement;
        /// <summary>
        /// Вариант положения элементов в иерархии
        /// </summary>
        public RAddressReferenceBookElement AddressReferenceBookRootElement
        {
            get 
            {
                // Walks up from the selected element to the top. Each ancestor's Childs list is
                // cut down to the one child on the path, so the tree shows only the route to the
                // selection. This changes the ancestor objects themselves. If the selected element
                // has no parent, the loop does not run and the selected element itself is the root.
                if (objAddressReferenceBookRootElement == null && SelectedHierarhyPositionElement != null)
                {
                    RAddressReferenceBookElement child;
                    RAddressReferenceBookElement parent = SelectedHierarhyPositionElement;
                    objAddressReferenceBookRootElement = parent;
                    while (parent.ParentElement != null)
                    {
                        child = parent;
                        parent = parent.ParentElement;
                        parent.DoNotLoadChilds = true;
                        parent.Childs.Clear();
                        parent.Childs.Add(child);
                        objAddressReferenceBookRootElement = parent;
                    }
                }
                return objAddressReferenceBookRootElement;
            }
            // Only the SelectedHierarhyPositionElement setter calls this, with null. It also
            // clears the display collection, so the next read rebuilds both from the new
            // selection.
            private set 
            { 
                objAddressReferenceBookRootElement = value;
                RaisePropertyChanged("AddressReferenceBookRootElement");
                HierarhyCollection = null;
            }
        }

        private RAddressReferenceBookCollection objHierarhyCollection;

        /// <summary>
        /// Подготовленная иерархия выбранного положения
        /// </summary>
        public RAddressReferenceBookCollection HierarhyCollection
        {
            get 
            {
                if (objHierarhyCollection == null)
                {
                    objHierarhyCollection = new RAddressReferenceBookCollection();
                }

                // Refills only when the collection is empty, which is the state the root setter
                // leaves behind after a new selection.
                if (objHierarhyCollection.Count == 0 && AddressReferenceBookRootElement != null)
                {
                    objHierarhyCollection.Add(AddressReferenceBookRootElement);
                }
                return objHierarhyCollection; 
            }
            private set
            { 
                // A null value clears the existing instance instead of replacing it, so anything
                // bound to the collection keeps the same object.
                if (value != null)
                    objHierarhyCollection = value;
                else if (objHierarhyCollection != null)
                    objHierarhyCollection.Clear();
                RaisePropertyChanged("HierarhyCollection");
            }
        }

        private RAddressReferenceBookElement objSelectedHierarhyPositionElement;

        public RAddressReferenceBookElement SelectedHierarhyPositionElement
        {
            get { return objSelectedHierarhyPositionElement; }
            set 
            {
                // The order matters: the root is reset after the new value is stored, so the next
                // root read walks up from the new selection. The value is then mirrored into
                // SelectedHierarhyPositionElement1.
                objSelectedHierarhyPositionElement = value;
                if (objSelectedHierarhyPositionElement != null)
                {
                    objSelectedHierarhyPositionElement.DoNotLoadChilds = true;
                }
                AddressReferenceBookRootElement = null;
                SelectedHierarhyPositionElement1 = objSelectedHierarhyPositionElement;
                RaisePropertyChanged("SelectedHierarhyPositionElement");
            }
        }

        private RAddressReferenceBookElement objSelectedHierarhyPositionElement1;

        /// <summary>
        /// Set by the SelectedHierarhyPositionElement setter. Setting it directly does not reset
        /// the root or the display collection.
        /// </summary>
        public RAddressReferenceBookElement SelectedHierarhyPositionElement1
        {
            get { return objSelectedHierarhyPositionElement1; }
            set 
            { 
                objSelectedHierarhyPositionElement1 = value;
                RaisePropertyChanged("SelectedHierarhyPositionElement1");
            }
        }

        #endregion

        /// <summary>
        /// Валидация представления операции.
        /// </summary>
        protected override void OnValidate()
        {
            // Returns early because the checks below dereference the selection and the root built
            // from it.
            if (SelectedHierarhyPositionElement == null)
            {
                SetError("TEXT", "Не выбрано новое местоположении в иерархии");
                return;
            }

            // Reads the first moved element, so the collection must not be empty here.
            if (AddressReferenceBookRootElement.TypeID != AddressReferenceBookCollection[0].TypeID)
            {
                SetError("TEXT", "Для элемента справочника адресов выбрано местоположение в иерархии из смежного справочника адресов");
            }

            // The target must sit strictly above the moved elements. For example, with elements on
            // level 4, a target on level 3 passes, while level 4 or 5 fails. No return separates
            // this check from the previous one, so both errors can be set in one pass.
            if ((decimal)SelectedHierarhyPositionElement.Level.ID >= EditingLevel)
            {
                SetError("TEXT", "Уровень нового местоположения в иерархии для выбранных элементов должен быть выше их собственного уровня");
            }

        }

        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            // Old parents are stored in collection order, so backup[i] belongs to element i.
            RAddressReferenceBookCollection backup = new RAddressReferenceBookCollection();
            foreach (RAddressReferenceBookElement element in AddressReferenceBookCollection)
            {
                backup.Add(element.ParentElement);
                // Every element gets the same new parent before the collection is saved in one
                // call.
                element.ParentElement = SelectedHierarhyPositionElement;
            }
            try
            {
                AddressReferenceBookCollection.Save(provider);
            }
            catch (Exception)
            {
                // Puts the old parents back on the in-memory elements, then rethrows so the caller
                // still sees the failure.
                for (int i = 0; i < backup.Count(); i++)
                {
                    AddressReferenceBookCollection[i].ParentElement = backup[i];
                }
                throw;
            }
        }
    }
}
