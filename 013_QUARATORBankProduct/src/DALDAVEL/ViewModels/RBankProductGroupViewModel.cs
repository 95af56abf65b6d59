/*
 * Edits a group of bank products side by side: each product in the supplied list gets its own
 * RBankProductViewModel, and one of them is the selected product, whose name and typical agreement
 * category are copied to the rest. Product change events arrive in Product_PropertyChanged, which
 * routes changes on the selected product through the ProductsName and ProductsCategory setters;
 * those setters write the value to every other product, and the category setter also drops the
 * cached menu. Toolbar commands add or remove products while the group is new, and a
 * reflection-based command copies chosen property paths from the selected view model to the
 * others. Saving rejects duplicate name, currency and special-condition combinations, then saves
 * each view model and throws one combined error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Reflection;
using QUARATOR.ViewModel.Core;
using QUARATOR.Common;
using QUARATOR.Controls;
using System.Windows.Input;
using QUARATOR.View.Core;
using QUARATOR.Activity.Core;
using QUARATOR.BankProduct.Product;
using QUARATOR.BankProduct.Product.Measurement;
using QUARATOR.BankProduct.Calculation;
using QUARATOR.BankProduct.Calculation.Strategy;
using QUARATOR.TypeManager;
using System.Windows;
using QUARATOR.Core;
using QUARATOR.Business.Core;
using QUARATOR.Business.Money;
using QUARATOR.AccountPlan;
using QUARATOR.Business.AccountPlan;
using QUARATOR.Business.AccountPlan.Client;

namespace QUARATOR.BankProduct.DALDAVEL.ViewModels
{
    public class RBankProductGroupViewModel : RBaseEditablePhaseViewModel
    {
        #region private data
        private ICommand objSettingPropertyToAllCommand;
        private ICommand objAddNewProductCommand;
        private ICommand objDelNewProductCommand;
        private ObservableCollection<Object> objMainViewToolbarItems;
        private Boolean bIsEnabled;

        private List<RProductBase> objProductList;
        private ObservableCollection<RBankProductViewModel> objBankProductVMList;
        private RBankProductViewModel objSelectedBankProductVM;

        /// <summary>
        /// Cached values: null, or an empty name, means not yet computed, and the matching getter
        /// fills them from the selected product or from MakeMenuList.
        /// </summary>
        private INamedValue objProductsCategory;
        private String sProductsName;
        private List<ProductMenu> objProductMenuList;
        private List<TreeMenuItem> objMenuList;
        private TreeMenuItem objSelectedMenuItem;

        #endregion private data

        #region public data

        public ICommand SettingPropertyToAllCommand
        {
            get {
                if (this.objSettingPropertyToAllCommand == null)
                {
                    this.objSettingPropertyToAllCommand = new RDelegateCommand(
                            new Action<Object>(this.SettingPropertyToAllCommand_Click),
                            new Func<Object, Boolean>(this.SettingPropertyToAllCommand_CanClick));
                }

                return this.objSettingPropertyToAllCommand;
            }
        }

        public ICommand AddNewProductCommand
        {
            get {
                if (this.objAddNewProductCommand == null)
                {
                    this.objAddNewProductCommand = new RDelegateCommand(
                            new Action(this.AddNewProductCommand_Click), new Func<Boolean>(this.AddNewProductCommand_CanClick));
                }

                return this.objAddNewProductCommand;
            }
        }

        public ICommand DelNewProductCommand
        {
            get {
                if (this.objDelNewProductCommand == null)
                {
                    this.objDelNewProductCommand = new RDelegateCommand(
                            new Action(this.DelNewProductCommand_Click), new Func<Boolean>(this.DelNewProductCommand_CanClick));
                }

                return this.objDelNewProductCommand;
            }
        }

        #endregion public data

        #region constructor

        /// <summary>
        /// EditMode is assigned before ProductList, and the product list must not be empty:
        /// SelectedBankProductVM falls back to the first view model, and AddNewProductCommand_Click
        /// reads ProductList[0].
        /// </summary>
        public RBankProductGroupViewModel(IActivity activity, ViewModelEditMode p_objWorkMode, List<RProductBase> p_objProductList)
            : base(activity)
        {
            this.UseStandardUserConfirmFramework = true;
            this.ConfirmQuestionOnOk = true;
            this.IsEnabled = true;

            this.EditMode = p_objWorkMode;
            this.ProductList = p_objProductList;
        }

        #endregion constructor

        #region public methods

        public ObservableCollection<Object> MainViewToolbarItems
        {
            get
            {
                if (objMainViewToolbarItems == null)
                {
                    objMainViewToolbarItems = new ObservableCollection<Object>
                    {
                        new RViewModelMenuItem
                        {
                            Icon = Images.Plus32X32BitmapImage,
                            Header = "Добавить",
                            ToolTip = "Добавить",
                            ItemCommand = this.AddNewProductCommand
                        },
                        new RViewModelMenuItem
                        {
                            Icon = Images.Delete32X32BitmapImage,
                            Header = "Удалить",
                            ToolTip = "Удалить",
                            ItemCommand = this.DelNewProductCommand
                        }
                    };
                }

                return objMainViewToolbarItems;
            }
        }

        public Boolean IsEnabled
        {
            get
            {
                return bIsEnabled;
            }
            set
            {
                bIsEnabled = value;
                RaisePropertyChanged(() => IsEnabled);
            }
        }

        public List<RProductBase> ProductList
        {
            get
            {
                return objProductList;
            }
            private set
            {
                objProductList = value;
                RaisePropertyChanged(() => ProductList);
            }
        }

        public ObservableCollection<RBankProductViewModel> BankProductVMList
        {
            get
            {
                // Built lazily from ProductList on first read, wrapping each product in a view
                // model with the current Activity and EditMode and subscribing to the product's
                // change events.
                if (objBankProductVMList == null)
                {
                    objBankProductVMList = new ObservableCollection<RBankProductViewModel>();
                    RBankProductViewModel objNewBankProductVM;
                    foreach (RProductBase objProduct in ProductList)
                    {
                        objNewBankProductVM = new RBankProductViewModel(Activity, EditMode, objProduct);
                        objProduct.PropertyChanged += Product_PropertyChanged;
                        objBankProductVMList.Add(objNewBankProductVM);
                    }

                    // Attached only after the initial fill; attaching it first would make the Add
                    // calls above subscribe each product a second time through
                    // BankProductVMList_CollectionChanged.
                    objBankProductVMList.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(BankProductVMList_CollectionChanged);
                }

                return objBankProductVMList;
            }
            private set
            {
                // Detaches the handlers from the outgoing list and its products before the swap,
                // so a replaced list no longer drives the group's name and category sync.
                if (objBankProductVMList != null)
                {
                    foreach (RBankProductViewModel oVM in objBankProductVMList)
                    {
                        oVM.Product.PropertyChanged -= Product_PropertyChanged;
                    }
                    objBankProductVMList.CollectionChanged -= new System.Collections.Specialized.NotifyCollectionChangedEventHandler(BankProductVMList_CollectionChanged);
                }

                objBankProductVMList = value;

                if (objBankProductVMList != null)
                {
                    foreach (RBankProductViewModel oVM in objBankProductVMList)
                    {
                        oVM.Product.PropertyChanged += Product_PropertyChanged;
                    }
                    objBankProductVMList.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(BankProductVMList_CollectionChanged);
                }

                RaisePropertyChanged(() => BankProductVMList);
            }
        }

        public RBankProductViewModel SelectedBankProductVM
        {
            get
            {
                // Defaults to the first view model by indexing element 0, so it relies on the list
                // holding at least one product.
                if (objSelectedBankProductVM == null)
                {
                    objSelectedBankProductVM = this.BankProductVMList[0];
                }
                return objSelectedBankProductVM;
            }
            set
            {
                objSelectedBankProductVM = value;
                RaisePropertyChanged(() => SelectedBankProductVM);
            }
        }

        public INamedValue ProductsCategory
        {
            get
            {
                // Seeded from the selected product on first read and updated afterwards only
                // through the private setter.
                if (objProductsCategory == null)
                {
                    objProductsCategory = SelectedBankProductVM.Product.TypicalAgreeCategory;
                }

                return objProductsCategory;
            }

            private set
            {
                objProductsCategory = value;

                // Copies the category to every product except the selected one, which already
                // holds it, since this setter is reached from Product_PropertyChanged. Change
                // events that these assignments raise on other products are ignored by that
                // handler because the sender is not the selected product, so no loop forms.
                foreach (RBankProductViewModel item in BankProductVMList)
                {
                    if (item != SelectedBankProductVM)
                    {
                        item.Product.TypicalAgreeCategory = objProductsCategory;
                    }
                }

                // Clearing the cache makes the next read of MenuList rebuild it through
                // MakeMenuList for the selected view model.
                this.MenuList = null;
                RaisePropertyChanged(() => ProductsCategory);
            }
        }

        public String ProductsName
        {
            get
            {
                // An empty name counts as unset, so while the selected product's name is null or
                // empty, the getter reads it again on every access.
                if (String.IsNullOrEmpty(sProductsName))
                {
                    sProductsName = SelectedBankProductVM.Product.Name;
                }

                return sProductsName;
            }

            private set
            {
                sProductsName = value;

                // Same rule as ProductsCategory: the selected product is skipped and the others
                // take the new name; unlike a category change, a name change does not reset the
                // menu.
                foreach (RBankProductViewModel item in BankProductVMList)
                {
                    if (item != SelectedBankProductVM)
                    {
                        item.Product.Name = sProductsName;
                    }
                }

                RaisePropertyChanged(() => ProductsName);
            }
        }

        public List<ProductMenu> ProductMenuList
        {
            get
            {
                // Builds one ProductMenu per view model present at the first read; the list is
                // cached and is not rebuilt when products are added or removed later.
                if (this.objProductMenuList == null)
                {
                    this.objProductMenuList = this.BankProductVMList.Select(entry => 
                        new ProductMenu(entry.Product, this.MakeMenuList(entry))).ToList();
                }
                return objProductMenuList;
            }
        }

        public List<TreeMenuItem> MenuList
        {
            get
            {
                if (this.objMenuList == null)
                {
                    // Built for the selected view model only; the ProductsCategory setter resets
                    // it to null so that it is rebuilt here.
                    this.objMenuList = this.MakeMenuList(this.SelectedBankProductVM);
                }
                
                return objMenuList;
            }
            
            private set
            {
                this.objMenuList = value;
                this.RaisePropertyChanged(() => this.MenuList);
            }
        }

        public TreeMenuItem SelectedMenuItem
        {
            get 
            {
                // Defaults to the top-level item named "Основные"; MakeMenuList always adds
                // exactly one such item, so the Count check succeeds for menus built there.
                if (this.objSelectedMenuItem == null)
                {
                    var locAllItemM = this.MenuList.Where(entry => entry.Name == "Основные").ToList();

                    if (locAllItemM.Count() == 1)
                    {
                        this.objSelectedMenuItem = locAllItemM[0];
                    }    
                }
                return objSelectedMenuItem; 
            }
            set
            {
                this.objSelectedMenuItem = value;
                this.RaisePropertyChanged(() => this.SelectedMenuItem);
            }
        }
        #endregion public methods

        #region private methods
        private void BankProductVMList_CollectionChanged(Object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Keeps subscriptions in step with list edits: added view models that have a product
            // are hooked to Product_PropertyChanged, and removed ones are unhooked.
            if (e.NewItems != null)
            {
                foreach (RBankProductViewModel objNewBankProductVM in e.NewItems)
                {
                    if (objNewBankProductVM.Product != null)
                    {
                        objNewBankProductVM.Product.PropertyChanged += Product_PropertyChanged;
                    }
                }
            }

            if (e.OldItems != null)
            {
                foreach (RBankProductViewModel objOldBankProductVM in e.OldItems)
                {
                    objOldBankProductVM.Product.PropertyChanged -= Product_PropertyChanged;
                }
            }
        }

        private void SettingPropertyToAllCommand_Click(Object okCommandParam)
        {
            // Re-checks the can-click rule, so the copy runs only in an editable mode with at
            // least two products.
            if (this.SettingPropertyToAllCommand_CanClick(okCommandParam))
            {
                if (okCommandParam != null)
                {
                    // The parameter holds property paths relative to the view model, separated by
                    // ';', and each path's segments are separated by '.'.
                    String locPropPathString = okCommandParam as String;

                    String[] locSplittedProps;
                    String[] locProps = locPropPathString.Split(';');

                    Type locObjectG_Type;
                    Object locObjectG;
                    Object locObjectS = null;

                    PropertyInfo locPropG = null;
                    Object locValueG;

                    foreach (String oz_PropPathString in locProps)
                    {
                        // First pass: walk the path on the selected view model, resolving each
                        // segment by name on the runtime type of the current object, and keep the
                        // final value.
                        locSplittedProps = oz_PropPathString.Split('.');
                        locObjectG_Type = SelectedBankProductVM.GetType();
                        locObjectG = (Object)SelectedBankProductVM;

                        foreach (String locSingleProp in locSplittedProps)
                        {
                            locPropG = locObjectG_Type.GetProperty(locSingleProp);
                            locObjectG = locPropG.GetValue(locObjectG, null);
                            if (locObjectG != null)
                            {
                                locObjectG_Type = locObjectG.GetType();
                            }
                        }

                        locValueG = locObjectG;

                        // Second pass, for each other view model: walk the same path, but keep in
                        // locObjectS the object that owns the last segment, so that after the loop
                        // locPropG and locObjectS point at the property to assign. Example: for
                        // "Product.Currency", the selected view model's Product.Currency is read,
                        // then each other view model's Product is given that same value.
                        foreach (RBankProductViewModel oVM in BankProductVMList)
                        {
                            if (!SelectedBankProductVM.Equals(oVM))
                            {
                                locObjectG_Type = oVM.GetType();
                                locObjectG = (Object)oVM;
                                foreach (String locSingleProp in locSplittedProps)
                                {
                                    locPropG = locObjectG_Type.GetProperty(locSingleProp);
                                    locObjectS = locObjectG;
                                    locObjectG = locPropG.GetValue(locObjectG, null);

                                    if (locObjectG != null)
                                    {
                                        locObjectG_Type = locObjectG.GetType();
                                    }
                                }
                                locPropG.SetValue(locObjectS, locValueG, null);
                            }
                        }
                    }

                    // Shown once, after all paths have been processed.
                    ShowMessageWindow("Значение установлено для редактируемых продуктов.", "Тиражирование настроек",
                        MessageBoxServiceButton.OK, MessageBoxServiceImage.Information);
                }
            }
        }

        private Boolean SettingPropertyToAllCommand_CanClick(Object okCommandParam)
        {
            // Copying needs edit, new or repeat-edit mode and at least one other product to
            // receive the values.
            if (IsEditOrNewObject && BankProductVMList.Count() > 1)
            {
                return true;
            }
            return false;
        }

        private void AddNewProductCommand_Click()
        {
            // The new product is created with the type of the first product in ProductList and
            // takes the selected product's name. It is added only to BankProductVMList, whose
            // CollectionChanged handler subscribes to it; ProductList itself is left unchanged.
            RProductBase locNewProduct = RProductBase.MakeNewProduct(this.ProductList[0].TypeID);
            RBankProductViewModel locNewVM = new RBankProductViewModel(this.Activity, this.EditMode, locNewProduct);
            locNewVM.Product.Name = this.SelectedBankProductVM.Product.Name;
            this.BankProductVMList.Add(locNewVM);
        }

        private Boolean AddNewProductCommand_CanClick()
        {
            // Products can be added only while the group is new.
            if (IsNewObject && SelectedBankProductVM != null)
            {
                return true;
            }
            return false;
        }

        private Boolean DelNewProductCommand_CanClick()
        {
            // Deleting requires a new group and always leaves at least one product, which the
            // element-0 fallback of SelectedBankProductVM depends on.
            if (IsNewObject && SelectedBankProductVM != null && this.BankProductVMList.Count() > 1)
            {
                return true;
            }
            return false;
        }

        private void DelNewProductCommand_Click()
        {
            // Removal raises CollectionChanged, which unsubscribes the removed product's change
            // events.
            this.BankProductVMList.Remove(this.SelectedBankProductVM);
        }

        protected override void VirtOnSave(IRSaveProvider provider, Object okCommandParam)
        {
            IErrorCollection locError = new RErrorCollection();

            // Groups view models by name, currency and special conditions; anonymous-type keys
            // compare member by member with Equals. Any group of more than one, for example two
            // products with the same name, currency and conditions, adds an error, and then no
            // product is saved at all.
            var list = this.BankProductVMList.GroupBy(entry =>
                    new
                    {
                        Name = entry.Product.Name,
                        Currency = entry.Product.Currency,
                        SpecialCondition = entry.Product.SpecialConditions
                    },
            (key, group) => new
            {
                Key1 = key.Name,
                Key2 = key.Currency,
                Key3 = key.SpecialCondition,
                Count = group.Count()
            }
            ).Where(entry => entry.Count > 1).Select(entry => entry.Count).ToList();

            if (list.Count() > 0)
            {
                locError.Add(new RGeneralException("Настроено несколько продуктов с одинаковым именем, валютой и особенностями обслуживания"));
            }

            // Saving runs only when the duplicate check passed. Each view model is saved inside
            // its own try, so a failure on one still lets the rest be attempted.
            if (locError.Count() == 0)
            {
                foreach (RBankProductViewModel oVM in this.BankProductVMList)
            {
                try
                {
                    oVM.Save(provider, okCommandParam);
                }
                catch (Exception ex)
                {
                    // Failures whose error collection holds only warnings are wrapped with the
                    // "#TEXT" overload, and others with the plain message overload; either way,
                    // the message names the product's name, currency and special conditions.
                    if (ex is RGeneralException && (ex as RGeneralException).ErrorCollection.ContainsOnlyWarnings)
                    {
                        locError.Add(new RGeneralException("#TEXT", "Ошибка сохранения продукта '" + oVM.Product.Name + "' в валюте '" + oVM.Product.Currency.Name 
                            + "' с особенностями обслуживания '" + oVM.Product.SpecialConditions.Name + "': ", ex));
                    }
                    else
                    {
                        locError.Add(new RGeneralException("Ошибка сохранения продукта '" + oVM.Product.Name + "' в валюте '" + oVM.Product.Currency.Name
                            + "' с особенностями обслуживания '" + oVM.Product.SpecialConditions.Name + "': ", ex));
                    }
                }
                }
            }

            // All collected errors, whether duplicates or per-product failures, surface together
            // as one exception; when there are none, the method returns normally.
            if (locError.Count() > 0)
            {
                throw new RGeneralException(locError);
            }
        }

        /// <summary>
        /// Acts only on Name and TypicalAgreeCategory changes of the selected product; changes on
        /// other products, including those made by the propagation setters, pass through without
        /// effect.
        /// </summary>
        private void Product_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RProductBase locBankProduct = sender as RProductBase;
            if (e.PropertyName == "TypicalAgreeCategory")
            {
                if (locBankProduct != null && locBankProduct.Equals(SelectedBankProductVM.Product))
                {
                    ProductsCategory = locBankProduct.TypicalAgreeCategory;
                }
            } 
            else if (e.PropertyName == "Name")
            {
                if (locBankProduct != null && locBankProduct.Equals(SelectedBankProductVM.Product))
                {
                    ProductsName = locBankProduct.Name;
                }
            }
        }

        /// <summary>
        /// Builds the section tree for one view model: the fixed sections, plus "Подчиненные" when
        /// subordinate categories exist, "Депозит" when the product is a deposit, and "Кредит" with
        /// three children when it is a credit. For a product with none of these, the result is five
        /// items with sort indices 1, 3, 4, 7 and 8.
        /// </summary>
        private List<TreeMenuItem> MakeMenuList(RBankProductViewModel p_objProductVM)
        {
            List<TreeMenuItem> locMenuList = new List<TreeMenuItem>();

            TreeMenuItem locMenuItem;
            
            locMenuItem = new TreeMenuItem(null, "Основные", 1);
            locMenuList.Add(locMenuItem);

            // должен быть определен хоть один подчиненный продукт
            if (p_objProductVM.SubordinatesCategories != null && p_objProductVM.SubordinatesCategories.Count() > 0)
            {
                locMenuItem = new TreeMenuItem(null, "Подчиненные", 2);
                locMenuList.Add(locMenuItem);
            }

            locMenuItem = new TreeMenuItem(null, "Отчеты", 3);
            locMenuList.Add(locMenuItem);

            // "Счета" gets its six children before it is added to the list, and each child's Owner
            // points back to it.
            locMenuItem = new TreeMenuItem(null, "Счета", 4);

            TreeMenuItem locSecMenuItem = new TreeMenuItem(locMenuItem, "Классификация ЦБ", 1);
            locMenuItem.Childs.Add(locSecMenuItem);

            locSecMenuItem = new TreeMenuItem(locMenuItem, "Основная СН", 2);
            locMenuItem.Childs.Add(locSecMenuItem);

            locSecMenuItem = new TreeMenuItem(locMenuItem, "Пониженная СН", 3);
            locMenuItem.Childs.Add(locSecMenuItem);

            locSecMenuItem = new TreeMenuItem(locMenuItem, "Расчёты", 4);
            locMenuItem.Childs.Add(locSecMenuItem);

            locSecMenuItem = new TreeMenuItem(locMenuItem, "Тарифы", 5);
            locMenuItem.Childs.Add(locSecMenuItem);

            locSecMenuItem = new TreeMenuItem(locMenuItem, "Метрика", 6);
            locMenuItem.Childs.Add(locSecMenuItem);

            locMenuList.Add(locMenuItem);

            if (p_objProductVM.Product.IsDeposit)
            {
                locMenuItem = new TreeMenuItem(null, "Депозит", 5);
                locMenuList.Add(locMenuItem);
            }

            if (p_objProductVM.Product.IsCredit)
            {
                locMenuItem = new TreeMenuItem(null, "Кредит", 6);

                locSecMenuItem = new TreeMenuItem(locMenuItem, "График ссуды", 1);
                locMenuItem.Childs.Add(locSecMenuItem);

                locSecMenuItem = new TreeMenuItem(locMenuItem, "График %%", 2);
                locMenuItem.Childs.Add(locSecMenuItem);

                locSecMenuItem = new TreeMenuItem(locMenuItem, "Погашения", 3);
                locMenuItem.Childs.Add(locSecMenuItem);

                locMenuList.Add(locMenuItem);
            }

            locMenuItem = new TreeMenuItem(null, "Доп. информация", 7);
            locMenuList.Add(locMenuItem);

            locMenuItem = new TreeMenuItem(null, "Прочие", 8);
            locMenuList.Add(locMenuItem);

            // Items are already added in ascending SortIndex, so the stable sort keeps the order
            // as built; it matters only if an index changes or an item is added out of order.
            locMenuList = locMenuList.OrderBy(entry => entry.SortIndex).ToList();

            return locMenuList;
        }
        #endregion private methods

        /// <summary>
        /// Treats RepeatEditTemplateAfterCurrData as editable too, alongside IsEditObject and
        /// IsNewObject.
        /// </summary>
        public Boolean IsEditOrNewObject
        {
            get
            {
                return IsEditObject || IsNewObject || this.EditMode == ViewModelEditMode.RepeatEditTemplateAfterCurrData;

            }
        }
    }
}
