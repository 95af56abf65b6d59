/*
 * Exposes a WPF control holding a collection of typical menu items and the currently selected one,
 * both as dependency properties. Selection changes in the tree view are copied into the
 * selected-item property, so the choice can be read or bound from outside the control.
 */
using System.Windows;
using QUARATOR.Business.TypeManager;
using QUARATOR.View.Core;

namespace QUARATOR.ProviderService.DALDAVEL.Presentation
{
    /// <summary>
    /// Interaction logic for RTypicalMenuItemSelector.xaml
    /// </summary>
    public partial class RTypicalMenuItemSelector : RObservableContentControl
    {
        public RTypicalMenuItemSelector()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The item chosen in the tree becomes the selected menu item.
        /// </summary>
        private void RecipientTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // The as-cast yields null when the selection is cleared or is not an RTypicalMenuItem,
            // so the property is then reset to null.
            SelectedTypicalMenuItem = e.NewValue as RTypicalMenuItem;
        }

        public static readonly DependencyProperty TypicalMenuItemsProperty = DependencyProperty.Register("TypicalMenuItems", typeof(RTypicalMenuItems), typeof(RTypicalMenuItemSelector));
        public RTypicalMenuItems TypicalMenuItems
        {
            get
            {
                return (RTypicalMenuItems)GetValue(TypicalMenuItemsProperty);
            }
            set
            {
                SetValue(TypicalMenuItemsProperty, value);
            }
        }
        /// <summary>
        /// Registered without metadata, so its default is null and bindings to it stay one-way
        /// unless the binding requests two-way.
        /// </summary>
        public static readonly DependencyProperty SelectedTypicalMenuItemProperty = DependencyProperty.Register("SelectedTypicalMenuItem", typeof(RTypicalMenuItem), typeof(RTypicalMenuItemSelector));
        public RTypicalMenuItem SelectedTypicalMenuItem
        {
            get
            {
                return (RTypicalMenuItem)GetValue(SelectedTypicalMenuItemProperty);
            }
            set
            {
                SetValue(SelectedTypicalMenuItemProperty, value);
            }
        }
    }
}
