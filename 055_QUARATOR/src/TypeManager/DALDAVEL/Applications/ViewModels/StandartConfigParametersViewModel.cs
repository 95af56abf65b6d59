/*
 * Lets the user pick dictionaries from a main list loaded with code 0, and keeps Dictionary as a
 * collection of DictionaryShell entries that mirrors that pick. Shells come from a cache keyed by
 * CodeType, so a dictionary that is deselected and picked again reuses the same shell and any
 * items it already loaded. DictionaryShell loads its own items lazily from its code.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using QUARATOR.Activity.Core;
using QUARATOR.Application;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Collections.Keys;
using QUARATOR.Security;
using QUARATOR.TypeManager.Common;
using QUARATOR.TypeManager.Documents;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.ViewModels
{
    internal class StandartConfigParametersViewModel : RBaseEditableViewModel
    {
        decimal _searchId;
        string _searchName;
        /// <summary>
        /// Every shell created so far, at most one per CodeType. Shells are never removed, even
        /// when they leave Dictionary.
        /// </summary>
        private DictionaryShellCollection _cashe;
        private RSystemBusinessObjectsConstantDictionaryItemsCollection _mainDictionary;
        private DictionaryShellCollection _dictionary;
        ObservableCollection<RSystemBusinessObjectsConstantDictionaryItem> _selectedDictionaryId;

        public StandartConfigParametersViewModel(IActivity activity) : base(activity) { }

        private DictionaryShellCollection Cashe
        {
            set { _cashe = value; }
            get
            {
                if (_cashe == null) _cashe = new DictionaryShellCollection();
                return _cashe;
            }
        }

        public RSystemBusinessObjectsConstantDictionaryItemsCollection MainDictionary
        {
            get
            {
                if (_mainDictionary == null)
                {
                    // Loaded once with code 0, as the list of dictionaries the user can pick from.
                    _mainDictionary = new RSystemBusinessObjectsConstantDictionaryItemsCollection(0);
                    _mainDictionary.Load();
                }
                return _mainDictionary;
            }
            set
            {
                _mainDictionary = value;
            }
        }

        public DictionaryShellCollection Dictionary
        {
            set
            {
                _dictionary = value;
                NotifyPropertyChanged("Dictionary");
            }
            get
            {
                if (_dictionary == null)
                    _dictionary = new DictionaryShellCollection();
                return _dictionary;
            }


        }

        public ObservableCollection<RSystemBusinessObjectsConstantDictionaryItem> SelectedDictionaryId
        {
            get
            {
                if (_selectedDictionaryId == null)
                    _selectedDictionaryId = new ObservableCollection<RSystemBusinessObjectsConstantDictionaryItem>();
                return _selectedDictionaryId;
            }
            set
            {
                // Passes the new selection to ChangeDictionary, which brings Dictionary into line
                // with it.
                ChangeDictionary(value);
                NotifyPropertyChanged("SelectedDictionaryId");
            }
        }

        public ICommand CloseFormCommand
        {
            get
            {
                // A new command object is returned on each read.
                return new RDelegateCommand(delegate ()
                {
                    OnCloseCommand();
                });
            }
        }

        public ICommand ClearSelectedCommand
        {
            get
            {
                return new RDelegateCommand(delegate ()
                {
                    OnClearSelectedCommand();
                });
            }
        }

        private void OnClearSelectedCommand()
        {
            _selectedDictionaryId.Clear();
            SelectedDictionaryId.Clear();
            _dictionary.Clear();
            // Reassigning the same instance through the setter is what raises the change
            // notification.
            Dictionary = _dictionary;
        }
        private void ChangeDictionary(ObservableCollection<RSystemBusinessObjectsConstantDictionaryItem> NewItems)
        {
            // Copies the shells to drop into a separate collection first, because removing from
            // _dictionary while enumerating it would break the enumeration. For example, if shown
            // is {5,7} and selected is {7,9}, 5 is removed, 7 stays and 9 is added from the cache,
            // created there if it is missing.
            var rez = new ObservableCollection<DictionaryShell>(_dictionary.Where(oi => NewItems.All(ni => ni.IDe != oi.CodeType)));
            foreach (var item in rez)
            {
                _dictionary.Remove(item);
            }
            var d = new ObservableCollection<RSystemBusinessObjectsConstantDictionaryItem>(NewItems.Where(ni => _dictionary.All(oi => oi.CodeType != ni.IDe)));
            foreach (var elem in d)
            {
                if (Cashe.All(e => e.CodeType != elem.IDe))
                    Cashe.Add(new DictionaryShell(elem.IDe, elem.Name));
                // Guards against adding a code that is already shown, so Dictionary never holds
                // two shells with the same code.
                if (_dictionary.All(e => e.CodeType != elem.IDe))
                    _dictionary.Add(Cashe.First(e => e.CodeType == elem.IDe));
            }
            Dictionary = _dictionary;

        }

        private void hm()
        {
            OnCloseCommand();
        }

    }
    public class DictionaryShell : RBaseObject
    {
        private decimal _codeType;
        private string _name;
        private RSystemBusinessObjectsConstantDictionaryItemsCollection _dictionaryItems;

        public DictionaryShell()
        {
            this.CodeType = -1;
            this.Name = string.Empty;
            this._dictionaryItems = null;
        }

        public DictionaryShell(decimal codeType) : this()
        {
            this.CodeType = codeType;
        }
        public DictionaryShell(decimal codeType, string name) : this(codeType)
        {
            this.Name = name;
        }
        /// <summary>
        /// Does not chain to the default constructor, and takes its code and name directly from the
        /// item.
        /// </summary>
        public DictionaryShell(RSystemBusinessObjectsConstantDictionaryItem dictionary)
        {
            this.CodeType = dictionary.IDe;
            this.Name = dictionary.Name;
            this._dictionaryItems = null;
        }

        public decimal CodeType { set { this._codeType = value; } get { return this._codeType; } }
        public string Name { set { this._name = value; } get { return this._name; } }
        public RSystemBusinessObjectsConstantDictionaryItemsCollection DictionaryItems
        {
            set
            {
                this._dictionaryItems = value;
            }
            get
            {
                // Loads only when CodeType is positive, so shells with code -1 or 0 return null
                // unless items were set explicitly. Loading happens once per shell.
                if (this.CodeType > 0 && this._dictionaryItems == null)
                {
                    this._dictionaryItems = new RSystemBusinessObjectsConstantDictionaryItemsCollection(this.CodeType);
                    this._dictionaryItems.Load();
                }
                return this._dictionaryItems;
            }
        }
    }
    public class DictionaryShellCollection : RBaseObjectCollection<DictionaryShell>
    {
        public DictionaryShellCollection() : base() { }

    }
}
