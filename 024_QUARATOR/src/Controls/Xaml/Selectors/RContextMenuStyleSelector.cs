/*
 * Chooses context-menu styles from application resources by view-model type. Along the way, it
 * gives menu containers an Image for icons supplied as an ImageSource.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Controls.Xaml.Selectors
{
    public class RContextMenuStyleSelector : StyleSelector
    {
        #region StyleSelector

        /// <summary>
        /// Only IViewModelMenuItem items get a style; everything else returns null.
        /// </summary>
        public override Style SelectStyle(object item, DependencyObject container)
        {
            IViewModelMenuItem menuItem = item as IViewModelMenuItem;
            if (menuItem != null)
            {
                RViewModelMenuItem mi = item as RViewModelMenuItem;
                if (mi != null)
                {
                    MenuItem menuItemContainer = container as MenuItem;
                    if (menuItemContainer != null)
                    {
                        // An Icon that is an ImageSource is wrapped in a new Image and set on the
                        // MenuItem container. An Icon of any other type leaves the container
                        // unchanged.
                        if (mi.Icon != null)
                        {
                            System.Windows.Controls.Image img = mi.Icon as System.Windows.Controls.Image;

                            System.Windows.Media.ImageSource source = mi.Icon as System.Windows.Media.ImageSource;
                            if (source != null)
                            {
                                img = new Image() {Source = source};
                                menuItemContainer.Icon = img;
                            }
                        }
                    }

                    // FindResource throws when the key is missing. For the combo-box item the
                    // error is shown, and the code then falls through to MenuItemStyle.
                    if (item is RСomboBoxMenuItemViewModel)
                    {
                        try
                        {
                            return System.Windows.Application.Current.FindResource("СomboBoxMenuItemStyle") as Style;
                        }
                        catch
                        {
                            MessageBox.Show("В ресурсах не найден стиль \"СomboBoxMenuItemStyle\"");
                        }
                    }

                    try
                    {
                        // Every RViewModelMenuItem leaves the method here or above, so the
                        // separator check below is reached only by other item types.
                        return System.Windows.Application.Current.FindResource("MenuItemStyle") as Style;
                    }
                    catch
                    {
                        MessageBox.Show("В ресурсах не найден стиль \"MenuItemStyle\"");
                        return null;
                    }
                }

                // A separator that is not an RViewModelMenuItem gets SeparatorItemStyle, or null
                // with a message when the resource is missing.
                if (item is RViewModelSeparator)
                {
                    try
                    {
                        return System.Windows.Application.Current.FindResource("SeparatorItemStyle") as Style;
                    }
                    catch
                    {
                        MessageBox.Show("В ресурсах не найден стиль \"SeparatorItemStyle\"");
                        return null;
                    }
                }
            }

            return null;
        }
        #endregion
        #region Construct&destruct
        #endregion
    }
}
