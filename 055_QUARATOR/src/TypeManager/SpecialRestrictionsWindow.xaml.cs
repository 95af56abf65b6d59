/*
 * Lets the user pick, for one type and INCD value, which category values apply and whether each is
 * visible or required. The upper grid lists every available value read through
 * SpecialRestrictionStartList. The lower grid holds the chosen ones in a static list that outlives
 * the window, so reopening it for the same pair shows earlier edits. On the first opening of a
 * session the lower list is loaded from the database through LoadStartColl, and newSession()
 * starts a new session. Add and delete move items between the grids by category and value name,
 * closing turns each chosen item's flags into REFL, and Cancel restores the list captured at
 * opening.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Common;
using QUARATOR.Core.Base;
using QUARATOR.TypeManager;
using QUARATOR.View.Core;


namespace QUARATOR.TypeManager
{
    /// <summary>
    /// Логика взаимодействия для SpecialRestrictionsWindow.xaml
    /// </summary>
    public partial class SpecialRestrictionsWindow : RContentControl
    {
        public SpecialRestrictionsWindow(long nTypeID,
                                         int nINCD)
        {
            this.InitializeComponent();
            var rp = REnvironment.Current.SaveProviderPool.GetProvider();
            // The chosen items are static and tied to the last type and INCD seen; opening the
            // window for a different pair discards them before the new pair is stored.
            if (MBST != (decimal)nTypeID || INCD !=(decimal)nINCD)
            {
                TabsItem_bottom.Clear();
            }

            MBST = (decimal)nTypeID;
            INCD = (decimal)nINCD;
            // Maps category ID to category name; it is filled from header rows and used for the
            // name column and the combo box.
            Dictionary<int, string> categories = new Dictionary<int, string>();                            //заполняю таблицу значениями
            var modelTop = new SpecialRestrictionStartList((decimal)nTypeID);
            using (var reader = modelTop.GetDataReader(rp))
            {
                while (reader.Read())
                {


                    string code = reader["CODE"].ToString();                                              //код
                    string text = reader["TEXT"].ToString();                                              //текст
                    string attr = reader["ATTR"].ToString();                                              //атрибут

                    // A CODE of "=" marks a category header, whose ATTR is the category ID and
                    // TEXT its name. Any other row is a value, with CODE as the category code,
                    // TEXT as the value code and ATTR as its text. For example, ("=", "Color",
                    // "5") adds category 5, and ("5", "12", "Red") adds a value with RECT 5 and
                    // RECV 12.
                    if (code == "=")
                    {
                        // Dictionary.Add throws ArgumentException if the same category ID appears
                        // twice.
                        categories.Add(Convert.ToInt32(attr), text);
                    }
                    else
                    {
                        TabsItem_top.Add(new SpecialRestrictionsItem(nTypeID,                             //ИД типа
                                                                nINCD,                                    //ИД проводки
                                                                Convert.ToInt32(code),                    //код категории
                                                                Convert.ToInt32(text),                    //код значения
                                                                null,                                     //не используется
                                                                attr));                                   //текст значения
                    }
                }
                // OrderBy is stable, so values keep their reader order within each category.
                TabsItem_top = TabsItem_top.OrderBy(o => o.RECT).ToList();                           //сортировка по категориям

                for (int i = 0; i < TabsItem_top.Count; i++)                                               //сопоставление значениям категорий
                {
                    // Throws KeyNotFoundException if a value refers to a category that had no
                    // header row.
                    TabsItem_top[i].nameCat = categories[TabsItem_top[i].RECT];
                }


            }
            Top_Grid.ItemsSource = TabsItem_top;                                                      //таблица верхняя

            //заполняю комбобокс верхний
            Top_ComboBox.Items.Clear();
            var comboBoxItems = new List<ComboBoxItem>();
            // Tag -1 stands for all categories; the selection handler treats it as no filter.
            comboBoxItems.Add(new ComboBoxItem() { Content = "<Все типы>", Tag = -1 });
            foreach (var kvp in categories)
            {
                comboBoxItems.Add(new ComboBoxItem() { Content = kvp.Value, Tag = kvp.Key });
            }
            Top_ComboBox.ItemsSource = comboBoxItems;
            Top_ComboBox.SelectedIndex = 0;
            // Subscribed after SelectedIndex is set, so the initial selection does not run the
            // filter.
            Top_ComboBox.SelectionChanged += TopComboBoxOnSelectionChanged;

            // Stored selections are read only on the first opening in a session; later openings
            // reuse the static list as it was left.
            if (isnNewSession == true)
            {
                var LoadSpecialRestrictionsModel = new LoadStartColl((decimal)nTypeID, (decimal)nINCD);
                using (var reader = LoadSpecialRestrictionsModel.GetDataReader(rp))                         //читаю данные в нижнюю таблицу
                {
                    while (reader.Read())
                    {
                        int code = Convert.ToInt32(reader["CODE"].ToString());                                  //код категории
                        int text = Convert.ToInt32(reader["TEXT"].ToString());                                  //код значения
                        int attr = Convert.ToInt32(reader["ATTR"].ToString());                                  //видимость/обязательность

                        // A stored row matches an available value by both category code and value
                        // code. The same object is put in the lower list, so both grids share one
                        // instance and flag edits show in both.
                        for (int i = 0; i < TabsItem_top.Count; i++)                                            //для совпадающих значений....
                        {
                            if (TabsItem_top[i].RECT == code && TabsItem_top[i].RECV == text)
                            {
                                var d = TabsItem_top[i];
                                // Case 0 clears both flags; cases 1 to 3 only set flags to true
                                // and rely on a new item's false defaults. Any other value changes
                                // neither flag, and the item is still added.
                                switch (attr)                                                                  //видимо/обязательно       
                                {
                                    case 0:
                                        {
                                            d.Visible = false;
                                            d.Required = false;
                                            break;
                                        }
                                    case 1:
                                        {
                                            d.Visible = true;
                                            break;
                                        }
                                    case 2:
                                        {
                                            d.Required = true;
                                            break;
                                        }
                                    case 3:
                                        {
                                            d.Visible = true;
                                            d.Required = true;
                                            break;
                                        }
                                }
                                TabsItem_bottom.Add(d);                                                           //помещаю в таблицу нижнюю   

                                Bottom_Grid.ItemsSource = TabsItem_bottom;
                                Bottom_Grid.Items.Refresh();

                            }
                        }
                    }
                }
                // Snapshot taken for Cancel. It holds the same instances, so Cancel restores which
                // items are listed but not flag changes made to them.
                StartItem_bottom.Clear();
                foreach (var i in TabsItem_bottom)
                {
                    StartItem_bottom.Add(i);
                }
            }
            else
            {
                Bottom_Grid.ItemsSource = TabsItem_bottom;
                Bottom_Grid.Items.Refresh();
                // Snapshot of the bottom list at opening, so Cancel can restore it; it is also
                // filled after a reload from the database.
                StartItem_bottom.Clear();
                foreach (var i in TabsItem_bottom)
                {
                    StartItem_bottom.Add(i);
                }
            }

            add.Click += add_Click;                                                     //обработка кнопок
            del.Click += del_Click;
            this.Closing += OnWindowClosing;
        } 

        /// <summary>
        /// Marks the next opening as a fresh session: the chosen list is emptied and will be
        /// reloaded from the database.
        /// </summary>
        public static void newSession()
        {
            TabsItem_bottom.Clear();
            
            isnNewSession = true;
        }
        /// <summary>
        /// Starts true so the very first opening loads from the database; OnWindowClosing sets it
        /// to false.
        /// </summary>
        static bool isnNewSession = true;
        /// <summary>
        /// Last type and INCD opened; the constructor compares them to decide whether the chosen
        /// list still belongs to the pair.
        /// </summary>
        public static decimal MBST;//тип
        public static decimal INCD;//проводка
        public List<SpecialRestrictionsItem> TabsItem_top = new List<SpecialRestrictionsItem>();               //все объекты верхней таблицы
        public static List<SpecialRestrictionsItem> TabsItem_bottom = new List<SpecialRestrictionsItem>();     //все объекты нижней таблицы
        public static List<SpecialRestrictionsItem> StartItem_bottom = new List<SpecialRestrictionsItem>();    //объекты нижней таблицы на момент открытия

        /// <summary>
        /// Runs on every close, after Cancel has restored the list. REFL is Visible plus twice
        /// Required: false/false gives 0, true/false 1, false/true 2 and true/true 3.
        /// </summary>
        public void OnWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)                 
        {
            isnNewSession = false;
            for (int i = 0; i < TabsItem_bottom.Count; i++)
            {
                bool visible = TabsItem_bottom[i].Visible;
                bool required = TabsItem_bottom[i].Required;
                if (!visible && !required)
                {
                    TabsItem_bottom[i].REFL = 0;

                }
                else if (visible && !required)
                {
                    TabsItem_bottom[i].REFL = 1;

                }
                else if (!visible && required != false)
                {
                    TabsItem_bottom[i].REFL = 2;
                }
                else if (visible)
                {
                    if (required)

                    {
                        TabsItem_bottom[i].REFL = 3;

                    }
                }

            }
        }

        /// <summary>
        /// Adds each selected upper-grid item unless the lower list already has one with the same
        /// category name and value name; every duplicate shows its own message.
        /// </summary>
        private void add_Click(object sender, RoutedEventArgs e)                                                //добавление
        {
            var list = Top_Grid.SelectedItems;

            for (int i = 0; i < list.Count; i++)
            {
                var data = list[i] as SpecialRestrictionsItem;
                bool s = true;
                for (int j = 0; j < TabsItem_bottom.Count; j++)
                {
                    if (TabsItem_bottom[j].nameCat == data.nameCat && TabsItem_bottom[j].nameVal == data.nameVal)//если хотя бы один элемент 
                    {                                                                                          //таблицы место назначения
                        s = false;                                                                             //полностью идентичен тому
                    }                                                                                          //элементу, что пытаюсь
                }                                                                                              //добавить в нижнюю таблицу

                if (s)                                                                                        //тогда добавляю
                {
                    TabsItem_bottom.Add(data);                                                                
                }
                else
                {
                    MessageBox.Show("Элемент уже добавлен");
                }
            }
            // List<T> raises no change notifications, so the grid is given the list again and
            // refreshed to show the change.
            Bottom_Grid.ItemsSource = TabsItem_bottom;
            Bottom_Grid.Items.Refresh();
        }

        /// <summary>
        /// Keeps the items whose category and value names match none of the selected rows. They are
        /// collected in buff first, so the list is not changed while SelectedItems is still being
        /// read.
        /// </summary>
        private void del_Click(object sender, RoutedEventArgs e)      
        {
            var list = Bottom_Grid.SelectedItems;                                                            //удаление
            List<SpecialRestrictionsItem> buff = new List<SpecialRestrictionsItem>();

            for (int i = 0; i < TabsItem_bottom.Count; i++)
            {
                bool copy = true;
                for (int j = 0; j < list.Count; j++)
                {
                    var item = list[j] as SpecialRestrictionsItem;
                    if ((TabsItem_bottom[i].nameCat == item.nameCat && 
                         TabsItem_bottom[i].nameVal == item.nameVal))
                    {
                        copy = false;
                        break;
                    }
                }
                if (copy)
                {
                    buff.Add(TabsItem_bottom[i]);
                }
            }
            // The static list is refilled in place rather than replaced, so every reference to it
            // stays valid.
            TabsItem_bottom.Clear();
            foreach (var i in buff)
            {
                TabsItem_bottom.Add(i);
            }
            Bottom_Grid.ItemsSource = TabsItem_bottom;
            Bottom_Grid.Items.Refresh();
        }
        #region выпадающий список для верхней таблицы
        private void TopComboBoxOnSelectionChanged(object sender, SelectionChangedEventArgs e)                 //выпадающий список для верхней таблицы
        {
            // Tag holds the category ID, or -1 for all; a new filtered list is built from
            // TabsItem_top on each change.
            var i = Convert.ToInt32((e.AddedItems[0] as ComboBoxItem).Tag);
            List<SpecialRestrictionsItem> s = new List<SpecialRestrictionsItem>();                             //заполняю согласно выбранному в списке
            for (int temp = 0; temp < TabsItem_top.Count; temp++)
            {
                if (TabsItem_top[temp].RECT == i || i == -1)
                {
                    s.Add(TabsItem_top[temp]);
                }
            }
            Top_Grid.ItemsSource = s;
        }
        #endregion
        private void Ok(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Restores the list captured when the window opened, then closes; OnWindowClosing still
        /// runs on the restored items.
        /// </summary>
        private void Cancel(object sender, RoutedEventArgs e)
        {
            TabsItem_bottom.Clear();
            foreach(var item in StartItem_bottom)
            {
                TabsItem_bottom.Add(item);
            }
            Close();
        }

    }


}
