/*
 * Wraps one additional-information record (RAddInfo) for WPF binding and shows it in a templated
 * control. AddInfoItemViewModel builds an icon from the binary value's extension on demand. It
 * also creates delegate commands for load, save, external view, clear and add on first use, and
 * GetInnerContextMenuSource puts them into a context menu list according to the record's flags.
 * AddInfoView receives an RObject through its R_Object dependency property. Each non-null
 * assignment builds a fresh AddInfoItemViewModel over the object's AddInfo, and every assignment
 * drops the cached group list so GroupList reloads it by type. Search walks the view model's child
 * records recursively and fills FindCollection with those whose name contains FindText.
 */
using System;
using System.Collections.Generic;

using System.Windows;

using System.Windows.Controls;
using System.Windows.Media;

using QUARATOR.ViewModel.Core;
using QUARATOR.ViewModel.DataExport;

using QUARATOR.Controls.DataExport;
using QUARATOR.View.Core;

using System.ComponentModel;


using System.Collections.ObjectModel;

using QUARATOR.AddInfo;

using QUARATOR.Core;

using QUARATOR.PresentationCore;

namespace QUARATOR.Controls.Xaml
{
    /// <summary>
    /// ViewModel элемента доп. реквизита
    /// 
    /// </summary>
    public class AddInfoItemViewModel : INotifyPropertyChanged 
    {
        /// <summary>
        /// Set only by the constructor and exposed without a setter, so the wrapped record stays
        /// fixed for the view model's lifetime.
        /// </summary>
        private RAddInfo addInfo;

        /// <summary>
        /// Cache for the icon. It stays null until BinValue has a non-empty extension, and once
        /// built it is not rebuilt even if the extension later changes.
        /// </summary>
        private ImageSource icon;

        /// <summary>
        /// The command fields are filled lazily by their properties, so every binding to a property
        /// receives the same command instance.
        /// </summary>
        private RDelegateCommand loadCommand;
        private RDelegateCommand saveFileCommand;
        private RDelegateCommand showInExternalViewerCommand;

        private RDelegateCommand clearValueCommand;
        private RDelegateCommand addEditValueCommand;

        public RAddInfo AddInfo
        {
            get { 
                     return this.addInfo; 
                }
        }

        public ImageSource Icon
        {

            get {
                  // Example: a record whose BinValue.Ext is "pdf" gets the small system icon for
                  // that extension on the first read. With no BinValue or an empty Ext the getter
                  // returns null and tries again on the next read.
                  if (icon == null && this.AddInfo.BinValue != null && !String.IsNullOrEmpty(this.AddInfo.BinValue.Ext))
                        {
                            icon = IconsHelper.ImageSourceFromExtension(this.AddInfo.BinValue.Ext, IconsHelper.SystemIconSize.Small);
                        }
                  return icon;
            }
        }
      
        public AddInfoItemViewModel(RAddInfo AddInfo)
        {
            this.addInfo = AddInfo;
        }

        public RDelegateCommand LoadCommand
        {
            get
            {
                if (loadCommand == null)
                {
                    // CanLoad is passed as the enable predicate, so the command can run only for
                    // records flagged as binary data.
                    loadCommand = new RDelegateCommand(Load, CanLoad);
                }
                return loadCommand;

            }
        }

        private bool CanLoad()
        {
            return this.AddInfo.IsBynaryData;
        }


        /// <summary>
        /// Opens a file dialog preset with the record name and the extension of its current binary
        /// value. It then reads the chosen file into BinValue and calls ResetBiraty; a cancelled
        /// dialog leaves the value untouched.
        /// </summary>
        private void Load()
        {
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.RestoreDirectory = true;
            openFileDialog.FileName = this.AddInfo.Name;
            if (this.AddInfo.BinValue != null)
            {
                openFileDialog.DefaultExt = this.AddInfo.BinValue.Ext;
            }

            // Text records force the txt extension and filter, overriding the extension taken from
            // BinValue. Image records get a filter for their own extension, and other records keep
            // the dialog's default filter.
            if (this.AddInfo.IsTxt)
            {
                openFileDialog.DefaultExt = "txt";
                openFileDialog.Filter = "текстовый файл txt|*.txt|все файлы|*.*";

            }

            else if (this.AddInfo.IsImage)
            {
                openFileDialog.Filter = "изображение " + this.AddInfo.BinValue.Ext + "|*." + this.AddInfo.BinValue.Ext + "|все файлы|*.*";

            }

            // ShowDialog returns a nullable bool, and only an explicit false skips loading.
            if (openFileDialog.ShowDialog() != false)
            {
               this.AddInfo.BinValue.LoadFromFile(openFileDialog.FileName);
               this.AddInfo.ResetBiraty();
            }
        }

        public RDelegateCommand SaveFileCommand
        {
            get
            {
                if (saveFileCommand == null)
                {
                    saveFileCommand = new RDelegateCommand(saveFile, CanSaveFile);
                }
                return saveFileCommand;
            }
        }

        /// <summary>
        /// Save is enabled for binary records even when they hold no Value, and for any record
        /// whose Value is not null.
        /// </summary>
        private bool CanSaveFile()
        {
            if (this.AddInfo.IsBynaryData || this.AddInfo.Value!= null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Mirrors Load: it presets the dialog from the record and applies the same txt or image
        /// filter. It writes BinValue to the chosen path unless the dialog returns false.
        /// </summary>
        private void saveFile()
        {

            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.RestoreDirectory = true;
            saveFileDialog.FileName = this.AddInfo.Name;
            saveFileDialog.DefaultExt = this.AddInfo.BinValue.Ext;
            
            if (this.AddInfo.IsTxt)
            {
                saveFileDialog.DefaultExt = "txt";
                saveFileDialog.Filter = "текстовый файл txt|*.txt|все файлы|*.*";

            }

            else if (this.AddInfo.IsImage)
            {
                saveFileDialog.Filter = "изображение " + this.AddInfo.BinValue.Ext + "|*." + this.AddInfo.BinValue.Ext + "|все файлы|*.*";
            }

          

            if (saveFileDialog.ShowDialog() != false)
            {
                this.AddInfo.BinValue.SaveToFile(saveFileDialog.FileName);
            }

        }

        public RDelegateCommand ShowInExternalViewerCommand
        {
            get
            {
                if (showInExternalViewerCommand == null)
                {
                    showInExternalViewerCommand = new RDelegateCommand(ShowInExternalViewer, CanShowInExternalViewer);
                }
                return showInExternalViewerCommand;
            }
        }

        private bool CanShowInExternalViewer()
        {
            return this.AddInfo.IsExtViewer;
        }

        /// <summary>
        /// Hands the viewer configured on the record's BaseRecord to BinValue, which opens its
        /// content in that viewer.
        /// </summary>
        private void ShowInExternalViewer()
        {
            this.AddInfo.BinValue.RunExternalViewer(this.AddInfo.BaseRecord.ExternalBinaryDataViewer);
        }

        public RDelegateCommand ClearValueCommand
        {
            get
            {
                if (clearValueCommand == null)
                {
                    clearValueCommand = new RDelegateCommand(ClearValue, CanClearValue);
                }
                return clearValueCommand;
            }
        }

        private bool CanClearValue()
        {
            return this.AddInfo.Value!= null;
        }

        private void ClearValue()
        {
            this.AddInfo.Clear();
        }

        public RDelegateCommand AddEditValueCommand
        {
            get
            {
                if (addEditValueCommand == null)
                {
                    addEditValueCommand = new RDelegateCommand(AddEditValue, CanAddEditValue);
                }
                return addEditValueCommand;
            }
        }

        private bool CanAddEditValue()
        {
            // Uses the same test as CanClearValue, so clearing and adding are enabled together.
            return this.AddInfo.Value != null;
        }

        private void AddEditValue()
        {
        }
        
        public event PropertyChangedEventHandler PropertyChanged;

        protected internal void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// Builds a new list on each call. Binary records get the load, save and external-viewer
        /// items first, every record gets the clear item, and multi-edit lists also get the
        /// add-value item last. Each item's enabled state still comes from its command's predicate.
        /// Example: a binary record that is not a multi-edit list yields four items.
        /// </summary>
        internal ObservableCollection<Object> GetInnerContextMenuSource()
        {
            ObservableCollection<Object> inLst = new ObservableCollection<object>();

            if (this.AddInfo.IsBynaryData)
            {
                inLst.Add(new RViewModelMenuItem { Icon = RResourceDictionary.GetImage("down"), Header = "Загрузить из файла", ItemCommand = this.LoadCommand });
                inLst.Add(new RViewModelMenuItem { Icon = RResourceDictionary.GetImage("SaveSetting"), Header = "Записать в файл", ItemCommand = this.SaveFileCommand });
                inLst.Add(new RViewModelMenuItem { Icon = RResourceDictionary.GetImage("Run"), Header = "Показать во внешнем редакторе", ItemCommand = this.ShowInExternalViewerCommand });

            }
            inLst.Add(new RViewModelMenuItem { Icon = RResourceDictionary.GetImage("delete"), Header = "Очистить значение", ItemCommand = this.ClearValueCommand });
            if (this.AddInfo.IsMultyEditList)
            {
                inLst.Add(new RViewModelMenuItem { Icon = RResourceDictionary.GetImage("add"), Header = "Добавить значение", ItemCommand = this.AddEditValueCommand });
            }
            return inLst;

        }

    }

     
   /// <summary>
   /// View доп. реквизита
   /// 
   /// </summary>
    public class AddInfoView:Control,INotifyPropertyChanged
    {

          #region "Зависимые свойства (dependency properties)"

        /// <summary>
        /// Свойство зависимости (R_Object)
        /// 
        /// </summary>
        public static readonly DependencyProperty R_ObjectProperty = DependencyProperty.Register("R_Object", typeof(QUARATOR.Common.RObject), typeof(AddInfoView), new UIPropertyMetadata(null, OnR_ObjectChanged));
        
        /// <summary>
        /// Свойство зависимости (RootViewModel)
        /// 
        /// </summary>
        public static readonly DependencyProperty RootViewModelProperty = DependencyProperty.Register("RootViewModel", typeof(AddInfoItemViewModel), typeof(AddInfoView), new UIPropertyMetadata(null));


        #endregion

        /// <summary>
        /// Points the default style key at this type so the control takes its template from the
        /// theme style for AddInfoView. It also initialises the resource dictionary once per type,
        /// before the first instance is created.
        /// </summary>
        static AddInfoView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AddInfoView), new FrameworkPropertyMetadata(typeof(AddInfoView)));
            RResourceDictionary.Init();
        }

        #region "Доступ к свойствам (Accessors)"

        /// <summary>
        /// Объект ядра (зависимое свойство)
        /// 
        /// </summary>
        public Common.RObject R_Object
        {
            get { 
                     return (Common.RObject)GetValue(R_ObjectProperty);
                }
            set { 
                     SetValue(R_ObjectProperty,value);
                }
        }

        /// <summary>
        /// Корневая ViewModel (зависимое свойство)
        /// 
        /// </summary>
        public AddInfoItemViewModel RootViewModel
        {
            get
            {
                return (AddInfoItemViewModel)GetValue(RootViewModelProperty);
            }
            set
            {
                SetValue(RootViewModelProperty, value);
            }
        }


        /// <summary>
        /// При установке свойства R_Object 
        /// 
        /// </summary>
        /// <param name="sender">инициатор события</param>
        /// <param name="e">данные события</param>
        private static void OnR_ObjectChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // The callback is registered only on AddInfoView, so sender is the control whose
            // R_Object changed.
            var currRecordView = sender as AddInfoView;
            // A null new value keeps the previous RootViewModel. In either case the group cache is
            // cleared below.
            if (e.NewValue != null)
            {
                currRecordView.RootViewModel = new AddInfoItemViewModel((e.NewValue as QUARATOR.Common.RObject).AddInfo);
            }
            // Clearing the cache makes the next GroupList read call AddInfoFactory.GetGroups again
            // with the new R_Object's TypeID.
            currRecordView.groupList = null;
        }

        /// <summary>
        /// Событие изменения свойства
        /// 
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Уведомить об изменении свойства
        /// 
        /// </summary>
        /// <param name="info">имя измененного свойства</param>
        protected internal void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }


        /// <summary>
        /// Выбранная группа
        /// 
        /// </summary>
        private AddInfoCategoryGroupItem selectedGroup;
        
        /// <summary>
        /// Выбранная группа
        /// 
        /// </summary>
        public AddInfoCategoryGroupItem SelectedGroup
        {
            get
            {
                return selectedGroup;
            }
            set
            {
                // Stores the group and copies it onto each direct child of R_Object.AddInfo;
                // deeper records are not visited and no change notification is raised. R_Object
                // must be set before this setter runs, since it is dereferenced here.
                selectedGroup = value;
                foreach (RAddInfo  info in R_Object.AddInfo.ChildItems)
                {
                    info.SelectedGroup = selectedGroup;
                }
            }
        }

        
        /// <summary>
        /// Выбранный элемент
        /// 
        /// </summary>
        private Object selected;

        /// <summary>
        /// Выбранный элемент
        /// 
        /// </summary>
        public Object Selected
        {
             get {
                    return selected;
                 
                 }
              set
              {

                  selected = value;
                  // Unlike SelectedGroup and FindText, this setter raises PropertyChanged, so
                  // bindings to Selected refresh.
                  this.NotifyPropertyChanged("Selected");
              }

        }

        /// <summary>
        /// Текст для поиска
        /// 
        /// </summary>
        private string findText;

        /// <summary>
        /// Текст для поиска
        /// 
        /// </summary>
        public string FindText
        {
            get { return findText; }
            // No notification is raised here; CanFind reads the field whenever the command asks
            // whether it can run.
            set { findText = value; }
        }

        /// <summary>
        /// Коллекция результатов поиска
        /// 
        /// </summary>
        public ObservableCollection<RFindObjectData> FindCollection
        {
            get { return findCollection ; }
            set { findCollection = value; }
        }

        /// <summary>
        /// Команда поиска
        /// 
        /// </summary>
        public RDelegateCommand FindCommand
        {

            get
            {
                if (this.findCommand == null)
                {
                    // The command parameter is passed through to Find and CanFind, but neither
                    // uses it.
                    findCommand = new RDelegateCommand((p) =>
                    {
                        this.Find(p);
                        
                    },( p )=>
                    {
                        return CanFind(p);
                    });

                }
                return this.findCommand;  
            }
        }

      
        private bool CanFind(object x)
        {
            // Search needs a view model to walk and a non-empty text. For example, with FindText
            // null or "" the command reports that it cannot run.
            return RootViewModel != null && !String.IsNullOrEmpty(this.FindText);
        }

        private ObservableCollection<RFindObjectData> findCollection = new ObservableCollection<RFindObjectData>();

        /// <summary>
        /// Clears the previous results, then appends the matches under each top-level child in
        /// order, giving depth-first pre-order. Example: children A (with child AB) and B, searched
        /// for "B", give [AB, B].
        /// </summary>
        private void Find(object x)
        {
            this.FindCollection.Clear();
            
            foreach (RAddInfo addInf in this.RootViewModel.AddInfo.ChildItems)
            {
                this.FindCollection.AddRange(findSubitem(addInf));
            }

        }

        private ObservableCollection<RFindObjectData> findSubitem(RAddInfo addInf)
        {
            ObservableCollection<RFindObjectData> res = new ObservableCollection<RFindObjectData>();
            // String.Contains is ordinal and case-sensitive, so a FindText of "name" does not
            // match a record named "Name".
            if (addInf.Name.Contains(this.FindText))
            {
                res.Add(new RFindObjectData() { Name = addInf.Name, Item = addInf });
            }

            // Recurses into every child whether or not the parent matched, so matches below
            // non-matching records are still found.
            foreach (RAddInfo ad in addInf.ChildItems)
            {
                res.AddRange(findSubitem(ad));
            }
            return res;
        }

        /// <summary>
        /// Команда поиска
        /// 
        /// </summary>
        private RDelegateCommand findCommand;

        /// <summary>
        /// Список групп
        /// 
        /// </summary>
        private AddInfoCategoryGroup groupList;

        /// <summary>
        /// Список групп
        /// 
        /// </summary>
        public AddInfoCategoryGroup GroupList
        {
            get
            {
                // Loaded by the object's TypeID on the first read and cached. It stays null while
                // R_Object is null, and after R_Object changes the next read loads it again.
                if (groupList == null && R_Object != null)
                {
                    groupList = AddInfoFactory.GetGroups(R_Object.TypeID);
                }
                return groupList;
            }
            set
            {
                groupList = value;
            }

        }
        #endregion

    }
}
