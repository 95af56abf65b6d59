using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.TypeManager.Applications.ViewModels
{
    /// <summary>
    /// Model of the dictionary of the system business objects' constants: the dictionaries (the
    /// constants of code type 0) and the constants of the one chosen
    /// </summary>
    public class RSystemBusinessObjectsConstantsDictionaryViewModel : RBaseViewModel
    {
        private RSystemBusinessObjectsConstantDictionaryItemsCollection m_Dictionaries;
        private RSystemBusinessObjectsConstantDictionaryItem m_SelectedDictionary;
        private RSystemBusinessObjectsConstantDictionaryItemsCollection m_Items;

        public RSystemBusinessObjectsConstantsDictionaryViewModel(IActivity activity)
            : base(activity)
        {
        }

        public RSystemBusinessObjectsConstantDictionaryItemsCollection Dictionaries
        {
            get
            {
                if (m_Dictionaries == null)
                {
                    m_Dictionaries = new RSystemBusinessObjectsConstantDictionaryItemsCollection(0);
                    m_Dictionaries.Load();
                }
                return m_Dictionaries;
            }
        }

        /// <summary>
        /// Choosing a dictionary loads its constants, those whose code type is the dictionary's ID
        /// </summary>
        public RSystemBusinessObjectsConstantDictionaryItem SelectedDictionary
        {
            get { return m_SelectedDictionary; }
            set
            {
                m_SelectedDictionary = value;
                m_Items = null;
                if (value != null)
                {
                    m_Items = new RSystemBusinessObjectsConstantDictionaryItemsCollection(value.IDe);
                    m_Items.Load();
                }
                NotifyPropertyChanged("SelectedDictionary");
                NotifyPropertyChanged("Items");
            }
        }

        public RSystemBusinessObjectsConstantDictionaryItemsCollection Items
        {
            get { return m_Items; }
        }
    }
}
