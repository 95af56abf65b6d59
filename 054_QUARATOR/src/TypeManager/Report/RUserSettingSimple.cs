/*
 * Keeps a user's recent values for one setting in most-recent-first order. Each RUserSettingItem
 * in SettingCollection holds a value as its first entry, and PrevValues mirrors those first values
 * for binding. Add either moves a matching item to the front and saves, or appends a new item
 * through AddSetting. In both cases it then rebuilds PrevValues.
 */
using QUARATOR.Core;
using QUARATOR.Collection;
using System.Collections.ObjectModel;
using QUARATOR.Common;

namespace QUARATOR.TypeManager.Report
{
    /// <summary>
    /// Класс хранения настроек пользователя
    /// </summary>
    public class RUserSettingSimple:RUserSettingBase
    {

        /// <summary>
        /// Коллекция предыдущих настроек
        /// </summary>
        public ObservableCollection<object> PrevValues { get; set; }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="unicName"> наименование настройки по которой осуществляется выборка</param>
        /// <param name="typeID"> тип данных настройки</param>
        public RUserSettingSimple(string unicName,int typeID):base(unicName,typeID)
        {
           
            // Load runs before ReSetValue, so the list is built from the loaded collection.
            // PrevValues must be created before ReSetValue, which begins by clearing it.
            Load(); //сразу загружаем
            PrevValues = new ObservableCollection<object>();
           ReSetValue();
        }

        /// <summary>
        /// Заполнение суобственного перечня значений
        /// </summary>
        private void ReSetValue()
        {
            PrevValues.Clear();
            foreach (var val in SettingCollection)
            {
                // Items with no entries contribute nothing, so PrevValues can be shorter than
                // SettingCollection.
                if (val.Count > 0)
                {
                    PrevValues.Add(val[0].Value);
                }
            }
        }

        public void Add( object value)
        {
            RUserSettingItem needFindItem=null;
            int findNum = 0;
            foreach (var val in SettingCollection)
            {
                if (val.Count > 0)
                {
                    // Values are matched by their ToString text, so 5 and "5" count as the same
                    // value. Null matches only null.
                    if ((val[0].Value == null && value == null) || (val[0].Value !=null  && value!= null && val[0].Value.ToString() == value.ToString()))
                    {
                        needFindItem = val;
                        break;
                    }
                }
                // findNum also counts empty items, so it stays the item's index in
                // SettingCollection. Example: with items [a, b, c], Add(c) stops with findNum 2,
                // and Move(2, 0) gives [c, a, b].
                findNum++;
            }
            if (needFindItem != null)
            {
                SettingCollection.Move(findNum, 0);
                MySave();
            }
            else
            {
                var item = new RUserSettingItem();
                NamedValue val = new NamedValue(value, "");
                item.Add(val);
                AddSetting(item);

            }
            
            ReSetValue();
        }
    }
}
