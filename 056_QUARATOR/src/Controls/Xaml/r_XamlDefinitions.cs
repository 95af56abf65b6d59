/*
 * Keeps a name-keyed registry of command entries and turns it into WPF context-menu items and
 * toolbar buttons for one element. Callers fill the dictionary through the Add and AddSeparator
 * overloads. They then call AddContextMenuItems or AddToolBarItems with the element that will hold
 * the command bindings. Both builders start from entries whose ParentName is null and recurse by
 * matching a child's ParentName to its parent's key, sorting siblings by their own order field.
 * Building an item with a handler adds a CommandBinding to that element and, from ShortKey, a
 * KeyGesture to the entry's RoutedCommand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Interop;
using QUARATOR.Common;

namespace QUARATOR.Controls.Xaml
{
    public class r_MenuItems : Dictionary<string, r_MenuItem>
    {
        /// <summary>
        /// Pixel sizes read when items are built. The context-menu value sets both the menu item
        /// height and the icon size; the toolbar value sets both button width and height.
        /// </summary>
        public int CotextMenuImageSize = 32;
        public int ToolBarButtonSize = 32;
       
        /// <summary>
        /// Raised after the items are added, with the ContextMenu they were added to as sender.
        /// </summary>
        public event EventHandler onContextMenuItemsCreated;


        public void Add(string Name, string ContextMenuText, string ToolBarToolTip, object im, bool ShowContext,
            bool ShowToolBar, string ParentName, ExecutedRoutedEventHandler Handler, 
            int TBorder, int CMorder, 
            RoutedCommand Command,
            CanExecuteRoutedEventHandler CanExecute,
            string ShortKey)
        {
            // The key later becomes the built element's Name, so spaces are turned into
            // underscores. The key must not already exist, or Dictionary.Add throws
            // ArgumentException.
            Name = Name.Replace(" ","_");
            this.Add(Name, new r_MenuItem(ContextMenuText, ToolBarToolTip, im, 
                ShowContext, ShowToolBar, 
                ParentName, TBorder, CMorder, 
                Command, Handler, CanExecute,ShortKey));
        }

        /// <summary>
        /// Добавление пункта меню
        /// </summary>
        /// <param name="Text">Текст для отображения</param>
        /// <param name="im">Изображение</param>
        public void Add(string Text, object im, string ParentName, int order)
        {
            // The display text doubles as the key, so "Save as" is stored under "Save_as". This
            // entry has no command, so the context menu shows it as a plain header, for example a
            // submenu parent, and the toolbar skips it.
            string Name = Text.Replace(" ", "_");
            this.Add(Name, new r_MenuItem(Text, Text, im, true, true, ParentName, order, order, null, null, null, ""));
        }

        /// <summary>
        /// Добавление пункта меню
        /// </summary>
        /// <param name="Text">Текст для отображения</param>
        /// <param name="im">Изображение</param>
        public void Add(string Text, object im, string ParentName, int order,
            RoutedCommand Command,
            ExecutedRoutedEventHandler Handler, 
            CanExecuteRoutedEventHandler CanExecute,
            string ShortKey)
        {
            string Name = Text.Replace(" ", "_");
            // Unlike the other overloads, a duplicate key here is reported in a message box
            // instead of propagating to the caller.
            try 
            {
                this.Add(Name, new r_MenuItem(Text, Text, im, true, true, ParentName, order, order, Command, Handler, CanExecute, ShortKey));
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ошибка построения пункта меню!\n<" + Name + ">\n"+ex.ToString());
            }
        }
        public void Add(string Name, string Text, object im, string ParentName, int order,
            RoutedCommand Command,
            ExecutedRoutedEventHandler Handler,
            CanExecuteRoutedEventHandler CanExecute,
            string ShortKey)
        {
            Name = Name.Replace(" ", "_");
            this.Add(Name, new r_MenuItem(Text, Text, im, true, true, ParentName, order, order, Command, Handler, CanExecute, ShortKey));
        }
        public void Add(string Name, string Text, object im, string ParentName, int TBorder, int CMorder,
            RoutedCommand Command,
            ExecutedRoutedEventHandler Handler,
            CanExecuteRoutedEventHandler CanExecute,
            string ShortKey)
        {
            Name = Name.Replace(" ", "_");
            this.Add(Name, new r_MenuItem(Text, Text, im, true,true, ParentName, TBorder,CMorder, Command, Handler, CanExecute, ShortKey));
        }

        public void AddSeparator(string ParentName, int CMorder)
        {
            // The key is built from the order, so two separators with the same CMorder collide on
            // Dictionary.Add even under different parents. For example, order 40 gives
            // "Separator40".
            string Name = "Separator" + CMorder.ToString();
            this.Add(Name, new r_MenuItem(ParentName,  CMorder));
        }

        public void AddSeparator(int CMorder)
        {
            // A null parent puts the separator at the top level of the menu.
            this.AddSeparator(null, CMorder);
        }

        public void AddContextMenuItems(FrameworkElement baseElem, ContextMenu contextMenu)
        {
            // With no menu passed in, the items go into a fresh ContextMenu that callers can only
            // reach as the event's sender.
            if (contextMenu == null)
            {
                contextMenu = new ContextMenu();
            }
            // A null parent selects the root entries; their descendants are attached inside
            // GetContItems.
            List<FrameworkElement> Items = this.GetContItems(baseElem, null);
            foreach (FrameworkElement item in Items)
            {
                contextMenu.Items.Add(item);
            }
            if (onContextMenuItemsCreated != null)
                this.onContextMenuItemsCreated(contextMenu, EventArgs.Empty);
        }

        private List<FrameworkElement> GetContItems(FrameworkElement baseElem, string ParentName)
        {
            List<FrameworkElement> list = new List<FrameworkElement>();
            // OrderBy is stable, so entries with equal ContextMenuOrder keep the dictionary's
            // enumeration order.
            var sortList = this.Where(entry =>
                    entry.Value.ShowContext && entry.Value.ParentName == ParentName).OrderBy(entry=>entry.Value.ContextMenuOrder);
            foreach(var item in sortList)
            {
                FrameworkElement elem = this.getContextMenuItem(baseElem, item.Value, item.Key);
                MenuItem mi = elem as MenuItem;
                // Only MenuItem results take children; a Separator entry's children are still
                // built but nothing receives them.
                if(mi!= null)                       
                {
                    // Entries whose ParentName equals this key become this item's submenu,
                    // recursively to any depth.
                    List<FrameworkElement> childItems = this.GetContItems(baseElem, item.Key);
                    foreach(FrameworkElement childItem in childItems)
                    {
                        mi.Items.Add(childItem);
                    }
                }
                list.Add(elem);
            }
            return list;
        }

        private FrameworkElement getContextMenuItem(FrameworkElement baseElem, r_MenuItem item, string Name)
        {
            // Any key containing "Separator" is rendered as a separator, whatever the entry holds.
            if(Name.Contains("Separator"))
            {
                return new Separator();
            }
            MenuItem m = new MenuItem();
            m.Name = Name;
            m.Header = item.ContextMenuText;
            m.Height = CotextMenuImageSize;
            if (item._Imade != null)
            {
                // This resizes the image stored on the entry; the menu icon is a new Image that
                // receives only a clone of the source.
                item._Imade.Width = item._Imade.Height = CotextMenuImageSize;
                Image im = new Image();
                // A null Source makes Clone throw, and the item is then left without an icon.
                try
                {
                    im.Source = item._Imade.Source.Clone();
                    m.Icon = im;
                }
                catch
                {
                   
                }
            }
            // The item gets a command and a binding only when a handler exists. Header-only
            // entries still get a shortcut caption below, but no gesture.
            if(item.ExecEventHandler != null && item.ShowContext )
            {
                m.Command = item.Command;
                m.CommandTarget = baseElem;

                CommandBinding cb = new CommandBinding(item.Command,
                    item.ExecEventHandler, item.CanExecEventHandler);
                baseElem.CommandBindings.Add(cb);
                /// Покрыто исключением
                if (!string.IsNullOrEmpty(item.ShortKey))
                {
                    try
                    {
                        // For "Ctrl+S" this gives ["Ctrl","S"]; the first part becomes "Control",
                        // so the gesture is Control+S. A one-part key such as "F5" has no split[1]
                        // and lands in the catch.
                        string[] split = item.ShortKey.Split(new char[] { '+' });
                        /// Нормализуем Ctrl в строчке
                        if (System.Text.RegularExpressions.Regex.IsMatch(split[0], "Ctrl|Control", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                            split[0] = "Control";
                        // Both names are parsed case-insensitively, so "ctrl+s" gives the same
                        // result as "Ctrl+S".
                        Key key = (Key)Enum.Parse(typeof(Key), split[1], true);
                        // The modifier is parsed by name and used for the gesture.
                        ModifierKeys mod = (ModifierKeys)Enum.Parse(typeof(ModifierKeys), split[0], true);
                        KeyGesture kg = new KeyGesture(key, mod);
                        item.Command.InputGestures.Add(kg);
                    }
                    catch (Exception ex)
                    {
                        // Parse errors are logged only once SQL is initialized; otherwise they are
                        // dropped and the menu item is still returned.
                        if (REnvironment.Current.SQLInitialized)
                            REnvironment.Current.Protocol.PutMessage(QUARATOR.Protocol.Core.RProtocolMessageTypes.Errors,
                              "Не правильно опреледен KeyGesture  Функция getContextMenuItem\n" + ex.Message);
                    }
                }
            }
            // The caption is the raw ShortKey text, shown even when gesture parsing failed.
            if(!string.IsNullOrEmpty(item.ShortKey))
            {
                m.InputGestureText = item.ShortKey;
            }
            return m;
        }

        public void AddToolBarItems(FrameworkElement baseElem, ToolBar toolBar)
        {
            // The toolbar holds a flat list; parent/child links only decide the order in which
            // buttons appear.
            List<FrameworkElement> Items = this.GetToolBarItems(baseElem, null);
            foreach (FrameworkElement item in Items)
            {
                toolBar.Items.Add(item);
            }
        }

        private List<FrameworkElement> GetToolBarItems(FrameworkElement baseElem, string ParentName)
        {
            List<FrameworkElement> list = new List<FrameworkElement>();
            var sortList = this.Where(entry =>
                    entry.Value.ShowToolBar && entry.Value.ParentName == ParentName).OrderBy(entry => entry.Value.ToolBarOrder);

            foreach (var item in sortList)
            {
                FrameworkElement elem = this.GetToolBarItem(baseElem, item.Value, item.Key);
                // Descendants are placed before their parent's own button. For example, a root
                // "File" with child "Open" yields Open, then File.
                List<FrameworkElement> childItems = this.GetToolBarItems(baseElem, item.Key);
                foreach (FrameworkElement childItem in childItems)
                {
                    list.Add(childItem);
                }
                // Entries without a handler produce no button, but their children are still added.
                if (elem != null)
                    list.Add(elem);
            }
            return list;
        }

        private FrameworkElement GetToolBarItem(FrameworkElement baseElem, r_MenuItem item, string Name)
        {
            if (item.ExecEventHandler == null)
                return null;
            Button b = new Button();
            b.Name = Name;
            Image im = new Image();
            // With no image source, Clone throws and the button shows the tooltip text instead. In
            // that case the padding and fixed size are not applied.
            try
            {
                im.Source = item._Imade.Source.Clone();
                b.Padding = new Thickness(0);
                b.Width = b.Height = ToolBarButtonSize;
                b.Content = im;
            }
            catch
            {
                b.Content = item.ToolBarToolTip;
            }
            b.ToolTip = item.ToolBarToolTip;
            b.Command = item.Command;
            b.CommandTarget = baseElem;

            // Each button adds its own CommandBinding. An entry built for both the menu and the
            // toolbar therefore binds the same command on baseElem twice.
            CommandBinding cb = new CommandBinding(item.Command,
                item.ExecEventHandler, item.CanExecEventHandler);
            baseElem.CommandBindings.Add(cb);

            if(!string.IsNullOrEmpty(item.ShortKey))
            {
                try
                {
                    string[] split = item.ShortKey.Split(new char[] { '+' });
                    /// Нормализуем Ctrl в строчке
                    if (System.Text.RegularExpressions.Regex.IsMatch(split[0], "Ctrl|Control", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                        split[0] = "Control";
                    Key key = (Key)Enum.Parse(typeof(Key), split[1], true);
                    // As in the context menu, the parsed modifier is used for the gesture.
                    ModifierKeys mod = (ModifierKeys)Enum.Parse(typeof(ModifierKeys), split[0], true);
                    KeyGesture kg = new KeyGesture(key, mod);
                    item.Command.InputGestures.Add(kg);
                }
                catch (Exception ex) {
                    MessageBox.Show(" Функция GetToolBarItem  r_XamlDefinition.cs \n" + ex.Message);
                }
                // The shortcut is appended to the tooltip even when gesture parsing failed.
                b.ToolTip = b.ToolTip + "  " + item.ShortKey;
            }
            return b;
        }





    }

    public class r_MenuItem
    {
        public Image _Imade { get; set; }
        public string ContextMenuText { get; set; }
        public string ToolBarToolTip { get; set; }
        public bool ShowContext { get; set; }
        public bool ShowToolBar { get; set; }
        public string ParentName { get; set; }
        public int ToolBarOrder { get; set; }
        public string ShortKey { get; set; }
        public int ContextMenuOrder { get; set; }
        public RoutedCommand Command { get; set; }
        public ExecutedRoutedEventHandler ExecEventHandler { get; set; }
        public CanExecuteRoutedEventHandler CanExecEventHandler { get; set; }

        /// <summary>
        /// The image parameter shadows the _Imade property. The property is always a new Image,
        /// which receives a cloned Source only when the argument is an Image with a source. Any
        /// other argument leaves Source null, which the builders handle through their catch blocks.
        /// </summary>
        public r_MenuItem(string ContextMenuText, string ToolBarToolTip, object _Imade,
            bool ShowContext, bool ShowToolBar, string ParentName,
            int TbOrder, int CmOrder,
            RoutedCommand Command,
            ExecutedRoutedEventHandler ExecCommand,
            CanExecuteRoutedEventHandler CanExeEventHandler,
            string ShortKey)
        {
            this.ShowContext = ShowContext;
            this.ShowToolBar = ShowToolBar;
            this.ToolBarOrder = TbOrder;
            this.ContextMenuOrder = CmOrder;
            this.ParentName = ParentName;
            this.ToolBarToolTip = ToolBarToolTip;
            this.ContextMenuText = ContextMenuText;
            this.ShortKey = ShortKey;
            this.Command = Command;
            this.ExecEventHandler = ExecCommand;
            this.CanExecEventHandler = CanExeEventHandler;
            this._Imade = new Image();
            Image im = _Imade as Image;
            if (im != null && im.Source != null)
            {
                
                this._Imade.Source = im.Source.Clone();
            }
        }

        /// <summary>
        /// Separator entry: ShowToolBar stays false, so the toolbar ignores it, and the image,
        /// command and handlers stay null.
        /// </summary>
        public r_MenuItem(string ParentName, int CmOrder)
        {
            this.ParentName = ParentName;
            this.ShowContext = true;
            this.ContextMenuOrder = CmOrder;
        }

    }
}
