/*
 * Builds a bindable menu tree from IMenuItem definitions, with two subclasses that add combo-box
 * values and template data. The constructor copies header, enabled state and image. For leaf items
 * it also attaches the shared command, the item's parameter and the parsed hotkey. It then builds
 * children recursively, mapping separator entries to the shared RViewModelSeparator.Empty. Enabled
 * and Checked are computed by asking the command on each read, and the command's CanExecuteChanged
 * raises notifications for both. HotKeyBinding is built lazily from Gesture, ItemCommand and
 * ItemCommandParameter, and is cleared when the gesture or parameter changes so the next read
 * rebuilds it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows.Input;
using QUARATOR.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.View.Core;
using System.Linq;
using System.Globalization;
using QUARATOR.Unity.Core;
using System.Resources;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Runtime.InteropServices;

namespace QUARATOR.ViewModel.Core
{
    /// <summary>
    /// The debugger shows the header and hotkey text.
    /// </summary>
    [DebuggerDisplay("RViewModelMenuItem «{Header}» {HotKeyText}")]
    public class RViewModelMenuItem : ObservableObject, IViewModelMenuItem
    {
        private bool m_bChecked;
        private bool m_bEnabled;
        /// <summary>
        /// Binding cached by the HotKeyBinding getter; null means it is built on the next read.
        /// </summary>
        private KeyBinding m_KeyBinding;
        protected KeyGesture m_KeyGesture;
        private ICommand m_Command;
        private object m_CommandParameter;

#region private fields
        protected string m_sHeader;
        protected string toolTip;
        protected object m_Icon;
        protected IViewModelMenuItem m_Parent;
        /// <summary>
        /// One handler instance is kept so exactly that delegate can be unsubscribed from the
        /// previous command when ItemCommand changes.
        /// </summary>
        private EventHandler m_CommandCanExecuteChanged;
#endregion
        /// <summary>
        /// Shared by all instances; created by the first constructor call that has an image name.
        /// </summary>
        static ResourceManager m_ResourceManager;

        /// <summary>
        /// Frees the HBITMAP handle that Bitmap.GetHbitmap creates in the constructor.
        /// </summary>
        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DeleteObject(IntPtr hObject);
        private Visibility _visibility;
        /// <summary>
        /// Also set by the Enabled getter when HideWhenDisabled is on; the setter raises a
        /// notification even when the value is unchanged.
        /// </summary>
        public Visibility Visibility
        {
            get  
            { 
                return _visibility;
            }
            set
            {
                _visibility = value;
                RaisePropertyChanged(() => Visibility);
            }
        }
        
        
        private IImages _images;
        
        /// <summary>
        /// Resolved from the service locator on first use and cached.
        /// </summary>
        private IImages Images
        {
            get
            {
                if (_images == null)
                    _images = ServiceLocator.Instance.Resolve<IImages>();
                return _images;
            }
        }

        public virtual string ToolTip {
            get {
                return toolTip;
            }
            set {
                toolTip=value;
                RaisePropertyChanged(()=> ToolTip);
            }
        }
		
        private bool _hideWhenDisabled;


        /// <summary>
        /// Consulted only when Enabled is read, and only while the stored enabled flag is true and
        /// a command is attached; visibility then follows CanExecute. Raises no change
        /// notification.
        /// </summary>
        public bool HideWhenDisabled
        {
            get
            {
                return _hideWhenDisabled;
            }
            set
            {
                _hideWhenDisabled = value;
            }
        }
		
        private bool isToolBarEnabled = true;

		
        public bool IsToolBarEnabled {
            get {
                return isToolBarEnabled;
            }
            set {
                isToolBarEnabled=value;
                RaisePropertyChanged(()=> IsToolBarEnabled);
            }
        }
		
        private bool isContextMenuEnabled = true;

		
        /// <summary>
        /// Raises no change notification, unlike IsToolBarEnabled.
        /// </summary>
        public bool IsContextMenuEnabled {
            get {
                return isContextMenuEnabled;
            }
            set {
                isContextMenuEnabled=value;
            }
        }
		

		
        /// <summary>
        /// Always false; separators are represented by RViewModelSeparator.
        /// </summary>
        public bool IsSeparator {
            get {
                return false;
            }
        }
		

        public virtual IViewModelMenuItem Parent {
            get {
                return m_Parent;
            }
            set {
                m_Parent = value;
                RaisePropertyChanged(()=> Parent);
            }
        }

#region ItemProp VMs

        /// <summary>
        /// Getter/Setter for Header property in item view model
        /// </summary>
        public virtual string Header
        {
            get { return m_sHeader; }
            set
            {
                m_sHeader = value;
                RaisePropertyChanged(()=> Header);
            }
        }

        /// <summary>
        /// Returns the stored value unless the command is an RDelegateCommand. In that case
        /// CanExecute is called with the current parameter, its result is discarded, and the
        /// command's IsChecked is returned instead.
        /// </summary>
        public bool Checked
        {
            get
            {
                bool bChecked = m_bChecked;

                if (ItemCommand != null)
                {
                    if (ItemCommand is RDelegateCommand) 
                    {
                        (ItemCommand as RDelegateCommand).CanExecute(ItemCommandParameter);
                        bChecked = (ItemCommand as RDelegateCommand).IsChecked;
                    }
                }
                return bChecked;
            }

            set 
            {
                m_bChecked = value;
                RaisePropertyChanged(()=> Checked);
            }
        }

        /// <summary>
        /// Getter/Setter for Enabled property in item view model
        /// </summary>
        public bool Enabled {
            // Returns false when the stored flag is false. Otherwise, with a command attached,
            // returns CanExecute for the current parameter; e.g. stored true and CanExecute false
            // gives false. With HideWhenDisabled set, that read also collapses the item, so
            // reading this property can change Visibility.
            get {
                bool bEnabled = m_bEnabled;
                if (bEnabled && ItemCommand != null)
                {
                	bEnabled = ItemCommand.CanExecute (ItemCommandParameter);
					if (HideWhenDisabled)
					{
						if (bEnabled)
							Visibility = Visibility.Visible;
						else
							Visibility = Visibility.Collapsed;
					}
                }
                return bEnabled;
            }
            set {
                m_bEnabled = value;
                RaisePropertyChanged(()=> Enabled);
            }
        }

        /// <summary>
        /// Getter/Setter for ItemCommand property in item view model
        /// </summary>
        public ICommand ItemCommand 
        { 
            get
            {
                return m_Command;
            }
            // Detaches the cached handler from the old command before replacing it, so the old
            // command no longer drives this item's notifications.
            set 
            {
                if (m_Command != null && m_CommandCanExecuteChanged != null)
                    m_Command.CanExecuteChanged -= m_CommandCanExecuteChanged;

                m_Command = value;

                RaisePropertyChanged(() => ItemCommand);

                // Both values depend on the command, so bindings must read them again.
                RaisePropertyChanged(()=> Enabled);
                RaisePropertyChanged(()=> Checked);
				
                // Reading HotKeyBinding builds and caches a binding when none is cached and
                // Gesture is set; a binding already cached is left as it is.
                var hotKeyBinding = HotKeyBinding;

                if (m_Command != null)
                {
                    // The handler is created once and reused across command changes.
                    if (m_CommandCanExecuteChanged == null)
                        m_CommandCanExecuteChanged = new EventHandler(Command_CanExecuteChanged);

                    m_Command.CanExecuteChanged += m_CommandCanExecuteChanged;
                }
            }
        }

        /// <summary>
        /// Writes the sender and args to debug output. It then raises Enabled and Checked so
        /// bindings query the command again.
        /// </summary>
        private void Command_CanExecuteChanged(object sender, EventArgs e)
        {
            Debug.WriteLine("In Command_CanExecuteChanged sender:"+sender.ToString()+" e:"+e.ToString());
            RaisePropertyChanged(()=> Enabled);
            RaisePropertyChanged(()=> Checked);
        }

        /// <summary>
        /// Getter/Setter for ItemCommandParameter property in item view model
        /// </summary>
        public object ItemCommandParameter 
        { 
            get
            {
                return m_CommandParameter;
            }
            // Clears the cached binding so the next read of HotKeyBinding uses the new parameter;
            // Enabled is raised again because CanExecute takes the parameter.
            set 
            {
                m_CommandParameter = value;
                RaisePropertyChanged(() => ItemCommandParameter);
                RaisePropertyChanged(() => Enabled);
                HotKeyBinding = null;
            }
        }

        /// <summary>
        /// Getter/Setter for HotKeyText property in item view model
        /// </summary>
        public virtual string HotKeyText 
        {
            // Empty when there is no gesture; otherwise the gesture's display text for the current
            // culture.
            get 
            {
                string sHotKey = string.Empty;
                if (Gesture != null)
                    sHotKey = Gesture.GetDisplayStringForCulture(CultureInfo.CurrentCulture);
                return sHotKey;
            }
            // Null clears the gesture. Other text is split on '+' with empty parts dropped. One
            // part supplies both key and modifier from the same token, e.g. "F5" gives F5 with no
            // modifier. Two parts take the modifier from the first and the key from the second,
            // e.g. "Alt+F4" gives F4 with Alt. Three or more parts leave Gesture unchanged, though
            // the notification is still raised.
            set 
            {
                if (value == null)
                {
                    Gesture = null;
                } 
                else 
                {
                    string[] hotKey = value.Split(new char[]{'+'}, StringSplitOptions.RemoveEmptyEntries);
                    if (hotKey.Count() == 1)
                    {
                        Gesture = new KeyGesture(transformStringToKey(hotKey[0]), transformStringToModifier(hotKey[0]));
                    }
                    else if (hotKey.Count() == 2)
                    {
                        Gesture = new KeyGesture(transformStringToKey(hotKey[1]), transformStringToModifier(hotKey[0]));
                    }
                }
                RaisePropertyChanged(()=> HotKeyText);
            }
        }
		
		
        /// <summary>
        /// Exact, case-sensitive match against A–Z, F1–F12, "Enter" and "Escape"; any other text
        /// gives Key.None.
        /// </summary>
        protected Key transformStringToKey(string k)
        {
            Key key = Key.None;
            switch (k)
            {
                case "A": key = Key.A; break;
                case "B": key = Key.B; break;
                case "C": key = Key.C; break;
                case "D": key = Key.D; break;
                case "E": key = Key.E; break;
                case "F": key = Key.F; break;
                case "G": key = Key.G; break;
                case "H": key = Key.H; break;
                case "I": key = Key.I; break;
                case "J": key = Key.J; break;
                case "K": key = Key.K; break;
                case "L": key = Key.L; break;
                case "M": key = Key.M; break;
                case "N": key = Key.N; break;
                case "O": key = Key.O; break;
                case "P": key = Key.P; break;
                case "Q": key = Key.Q; break;
                case "R": key = Key.R; break;
                case "S": key = Key.S; break;
                case "T": key = Key.T; break;
                case "U": key = Key.U; break;
                case "V": key = Key.V; break;
                case "W": key = Key.W; break;
                case "X": key = Key.X; break;
                case "Y": key = Key.Y; break;
                case "Z": key = Key.Z; break;
                	                           
                case "F1": key = Key.F1; break;
                case "F2": key = Key.F2; break;
                case "F3": key = Key.F3; break;
                case "F4": key = Key.F4; break;
                case "F5": key = Key.F5; break;
                case "F6": key = Key.F6; break;
                case "F7": key = Key.F7; break;
                case "F8": key = Key.F8; break;
                case "F9": key = Key.F9; break;
                case "F10": key = Key.F10; break;
                case "F11": key = Key.F11; break;
                case "F12": key = Key.F12; break;

                case "Enter": key = Key.Enter; break;
                case "Escape": key = Key.Escape; break;
            }
            
            return key;
        }

        /// <summary>
        /// Only the exact names "Alt", "Control", "Shift" and "Windows" are recognised; anything
        /// else, "Ctrl" included, gives ModifierKeys.None.
        /// </summary>
        protected ModifierKeys transformStringToModifier(string m)
        {
            ModifierKeys modifier = ModifierKeys.None;
            switch (m)
            {
                case "Alt": modifier = ModifierKeys.Alt; break;
                case "Control": modifier = ModifierKeys.Control; break;
                case "Shift": modifier = ModifierKeys.Shift; break;
                case "Windows": modifier = ModifierKeys.Windows; break;
            }
            return modifier;
        }

        private ObservableCollection<IViewModelMenuItem> _childrenItems;
        /// <summary>
        /// Getter/Setter for ChildrenItems property in item view model
        /// </summary>
        public virtual ObservableCollection<IViewModelMenuItem> ChildrenItems {
            get {
                return _childrenItems;
            }
            // Replacing the collection raises no change notification.
            set
            {
                _childrenItems = value;
            }
        }
        
        /// <summary>
        /// Getter/Setter for Icon property in item view model
        /// </summary>
        public virtual object Icon
        {
            // Loaded lazily from IconName, first through IImages.GetImageSourceX16 and then from
            // IResourceDictionary if that throws. If both fail, the error is logged and m_Icon
            // stays null, so every later read tries and logs again. An icon set directly, as the
            // constructor may do, is returned without any lookup.
            get
            {
                if (m_Icon == null && !string.IsNullOrEmpty(_iconName))
                {
                    try
                    {
                        m_Icon = Images.GetImageSourceX16(_iconName);
                    }
                    catch
                    {
                        try
                        {
                            var d = ServiceLocator.Instance.Resolve<IResourceDictionary>();
                            m_Icon = d.GetImageSource(_iconName);
                        }
                        catch
                        {
                            QUARATOR.Common.REnvironment.Current.Protocol
                                .PutExceptionMessage(new Exception(string.Format("Пункт меню {1}. Не найдена картринка {0} ",_iconName,Header)));
                        }
                    }
                }
                return m_Icon;
            }
            set
            {
                m_Icon = value;
                RaisePropertyChanged(() => Icon);
            }
        }

        private string _iconName;

        /// <summary>
        /// Setting it raises no notification and does not replace an icon already loaded, since the
        /// getter looks up only while m_Icon is null.
        /// </summary>
        public virtual string IconName
        {
            get
            {
                return _iconName;
            }
            set { _iconName = value; }
        }

        /// <summary>
        /// Getter/Setter for Gesture property in item view model
        /// </summary>
        public virtual KeyGesture Gesture {
            get {
                return m_KeyGesture;
            }
            // Clears the cached binding; the HotKeyBinding setter also raises HotKeyText, so the
            // displayed text follows the new gesture.
            set
            {
                m_KeyGesture = value;
                RaisePropertyChanged("Gesture");
                HotKeyBinding = null;
            }
        }

        /// <summary>
        /// Getter/Setter for HotKeyBinding property in item view model
        /// </summary>
        public KeyBinding HotKeyBinding 
        {
            // Built only when both Gesture and ItemCommand are set, using the current parameter.
            // It is then cached until Gesture or ItemCommandParameter changes; otherwise null is
            // returned.
            get {
                KeyBinding  keyBinding = m_KeyBinding;
                if (keyBinding == null && Gesture != null && ItemCommand != null)
                {
                    keyBinding = new KeyBinding(ItemCommand, Gesture);
                    keyBinding.CommandParameter = ItemCommandParameter;
                    m_KeyBinding = keyBinding;
                }
                return keyBinding;
            }
            protected set {
                m_KeyBinding=value; 
                RaisePropertyChanged(()=> HotKeyBinding);
                RaisePropertyChanged(()=> HotKeyText);
            }
        }
#endregion

        /// <summary>
        /// Throws InvalidOperationException for separator definitions; those are represented by
        /// RViewModelSeparator.Empty, as the child loop below does.
        /// </summary>
        public RViewModelMenuItem(IMenuItem item, ICommand command)
        {
            if (item.Separator)
                throw new InvalidOperationException();
            
            Header = item.Header;
            // Stored flag only; the Enabled getter still combines it with the command's
            // CanExecute.
            Enabled = item.Enabled;
            Icon = null;
			
			if (!string.IsNullOrEmpty(item.ImageName))
			{
				// The resource manager is created once and shared; a name the resources do not
				// contain returns null and leaves Icon unset.
				if (m_ResourceManager == null)
				{
					var assembly = typeof(RViewModelMenuItem).Assembly;
					var rm = new ResourceManager("QUARATOR.View.Core.Properties.Resources", assembly); 
					m_ResourceManager = rm;
				}
				var objimage = m_ResourceManager.GetObject(item.ImageName);
				if (objimage != null)
				{
					Bitmap image = null;
					Type t = objimage.GetType();
					// Only exact Icon or Bitmap types are used, an Icon being converted with
					// ToBitmap; any other resource type leaves the item without an image.
					if (t == typeof(Icon))
						image = (objimage as Icon).ToBitmap();
					else if (t == typeof(Bitmap)) 
						image = objimage as Bitmap;
					
					if (image != null)
					{
						// The HBITMAP from GetHbitmap is released once the source is created. The image is frozen
						// so it can be used on other threads.
						IntPtr hBitmap = image.GetHbitmap();
						System.Windows.Media.ImageSource imageSource;
						try
						{
							imageSource = 
								Imaging.CreateBitmapSourceFromHBitmap(
								hBitmap, 
								IntPtr.Zero,
								Int32Rect.Empty,
								System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
						}
						finally
						{
							DeleteObject(hBitmap);
						}
						imageSource.Freeze();
						Icon = imageSource;
					}
				}
			}
			
            
            // Only leaf items get the command, parameter and hotkey; items with children act as
            // submenus. The gesture is set last, and the binding is built on its first read with
            // command and parameter already in place.
            if (item.ChildrenItems.Count == 0)
            {
                Checked = false;
                ItemCommand = command;
                ItemCommandParameter = item.ParamObject; 
				// '0-0' is treated as no hotkey and skipped; any other value is parsed with
				// CommonExt.KeyGestureParse.
				if (item.HotKey!="0-0")
				{
					var s=item.HotKey;
	                Gesture=QUARATOR.Common.CommonExt.KeyGestureParse(s);
				}
            }
            ChildrenItems = new ObservableCollection<IViewModelMenuItem>();
            // Children are built recursively with the same command; every separator entry maps to
            // the one shared RViewModelSeparator instance.
            foreach (var ch in item.ChildrenItems)
            {
				if (ch.Separator)
				{
					ChildrenItems.Add(RViewModelSeparator.Empty);
				}
				else
				{
					RViewModelMenuItem entry = new RViewModelMenuItem(ch, command);
					ChildrenItems.Add(entry);
				}
            }
        }

        /// <summary>
        /// Depth-first pre-order walk: adds this item, then each child's subtree. Children that are
        /// not RViewModelMenuItem, such as separators, are added themselves without descending.
        /// </summary>
        private void GetAllChildrenItems(List<IViewModelMenuItem> coll)
        {
            coll.Add(this);

            if (ChildrenItems != null)
            {
                foreach (var item in ChildrenItems)
                {
                    var model = item as RViewModelMenuItem;
                    
                    if (model != null)
                        model.GetAllChildrenItems(coll);
                    else
                        coll.Add(item);
                }
            }
        } 

        /// <summary>
        /// Builds a new list on every read, with this item first.
        /// </summary>
        public List<IViewModelMenuItem> AllChildrenItems
        {
            get
            {
                List<IViewModelMenuItem> coll = new List<IViewModelMenuItem>();

                GetAllChildrenItems(coll);
                return coll;
            }
        }

        /// <summary>
        /// Starts with no children and enabled; with no command attached, Enabled returns true.
        /// </summary>
        public RViewModelMenuItem()
            : base()
        {
            ChildrenItems = new ObservableCollection<IViewModelMenuItem>();
            Enabled = true;
        }

    }
	
	
	

    /// <summary>
    /// HasPossibleValues is true for any non-null list, even an empty one; none of these properties
    /// raise change notifications.
    /// </summary>
    public class RСomboBoxMenuItemViewModel : RViewModelMenuItem
    {
        private IList<object> possibleValues;

        public IList<object> PossibleValues
        {
            get { return possibleValues; }
            set { possibleValues = value; }
        }

        public bool HasPossibleValues
        {
            get
            {
                return possibleValues!=null;
            }
        }

        private Object defaultValue;

        public Object DefaultValue
        {
            get { return defaultValue; }
            set { defaultValue = value; }
        }


    }

    /// <summary>
    /// Template data for the item; these are plain properties without change notification.
    /// </summary>
    public class RAdvansedMenuItemViewModel : RViewModelMenuItem
    {
        public System.Windows.DataTemplate Template { get; set; }

        private string _itemTemplateName;
        public string ItemTemplateName
        {
            get
            {
                return _itemTemplateName;
            }
            set
            {
                _itemTemplateName = value;
            }
        }

        private FrameworkElement _bindingObject;
        public FrameworkElement BindingObject
        {
            get
            {
                return _bindingObject;
            }
            set
            {
                _bindingObject = value; ;
            }
        }
    }
}
