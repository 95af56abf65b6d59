using System;
using System.Collections.Generic;
using QUARATOR.Core;
using QUARATOR.Collection;
using QUARATOR.Common;
using System.Xml.Linq;

namespace QUARATOR.TypeManager.Report
{
    /// <summary>
    /// Класс хранения настроек пользователя VΠ автозаполнения
    /// </summary>
    public class RUserSettingForAutoCmplit:RUserSettingBase
    {
        /// <summary>
        /// Получить значение для данной колонки в таблице (со стремлением сохранить порядок добаввления значений)
        /// </summary>
        /// <param name="path">путь(наименоание поля в таблице)</param>
        
        public List<Object> GetPrevValues(string path)
        {

            // Returns an empty list, never null, when no item exists for the path.
            List<Object> list = new List<Object>();
            var item = FindSetting(path);
            if (item != null)
            {
                // Order follows the item: re-used values sit at the front, new values are added at
                // the end.
                foreach(var elem in item)
                {
                    list.Add(elem.Value);
                }
                
            }
            REnvironment.Current.Protocol.PutDebugMessage("RUserSettingForAutoCmplit для  " + path + " " + list.Count.ToString());
            return list;
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="unicName"> наименование настройки по которой осуществляется выборка</param>
        public RUserSettingForAutoCmplit(string unicName) : base(unicName, (int)CurrentType.RAutoComplete)
        {
            REnvironment.Current.Protocol.PutDebugMessage("RUserSettingForAutoCmplit коллекция  " + unicName + " " + SettingCollection.Count.ToString());
        }

        public void Add( object value,string path)
        {
            // Null values and values whose text is empty are never stored.
            if (value == null || string.IsNullOrEmpty(value.ToString()))
            {
                return;
            }
            INamedValue valIndex = null;
            bool needToSave = true;
            var item = FindSetting(path);
            if (item != null)//если заготовка по данному пути
            {
                int index =0;
                //ищем среди элементов заготовки значение полученного
                foreach(var cur in item)
                {
                    // Matching uses the ToString text, as in RUserSettingSimple.Add.
                    if ((value == null && cur.Value == null) || (cur.Value!= null && value != null && cur.Value.ToString() == value.ToString()))
                    {
                        valIndex = cur;
                        break;
                    }
                    index++;
                }
                if (valIndex != null)//если значение были у нас в заготовки ранее
                {
                    // A value that is already first changes nothing, so no save is requested.
                    if (index == 0)
                    {
                        needToSave = false;// первый по порядку элемент не нуждается в сохранении
                    }
                    else
                    {
                        // Remove then Insert moves the value to the front, e.g. [a, b, c] with b
                        // entered again gives [b, a, c].
                        item.Remove(valIndex);
                        item.Insert(0, valIndex);
                    }
                }
                else//если значение было еще не в заготовке
                {
                    //добавляем в заготовку полученное значение
                    item.Add(new NamedValue(value,string.Empty));
                   
                }
            }else//если заготовки по данному пути нету
            {
                //создаем заготовку 
                item = new RUserSettingItem() { Name=path};
                //добавляем в неё полученное значения
                item.Add(new NamedValue(value, string.Empty));
                //добавляем полученную заготовку к уже имеющимся
                SettingCollection.Add(item);
                
              

            }
            // The flag is overwritten on every call, so only the last call decides it;
            // UserSettingPull.SaveSetting sets it to true again before saving anyway.
            _needToSave =needToSave;
            REnvironment.Current.Protocol.PutDebugMessage("RUserSettingForAutoCmplit добавлено  " + path + " " + value);
        }
    }
}
