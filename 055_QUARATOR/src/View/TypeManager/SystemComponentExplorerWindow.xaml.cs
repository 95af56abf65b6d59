/*
 * Walks the WPF visual tree beneath this control when a button is clicked, building one indented
 * description string per element. The click handler starts the recursive walk at the control
 * itself at depth zero. Each call adds its element's type text, its Name when set, and for a
 * VirtualizingStackPanel its items-host flag plus two non-public properties read by reflection. It
 * then recurses into each child one level deeper. Children of a ListViewItem are not visited.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using System.Windows.Media;
using System.Windows.Media.Animation;
using QUARATOR.Core;
using Utility = QUARATOR.Core.RMesaTable;
using System.Reflection;

namespace QUARATOR.View.TypeManager
  {
  /// <summary>
  /// Interaction logic for SystemComponentExplorerWindow.xaml
  /// </summary>
  public partial class SystemComponentExplorerWindow : QUARATOR.View.Core.RContentControl
    {
    public SystemComponentExplorerWindow()
      {
      InitializeComponent();
      }

    private void Button_Click(object sender, RoutedEventArgs e)
      {
      PrintAllVisualChildren();
      }

    void PrintAllVisualChildren()
      {
      var root = (DependencyObject)this;
      PrintAllVisualChildren(root, 0);
      }

    void PrintAllVisualChildren(DependencyObject parent, int level)
      {
      // Indentation is two spaces per depth level, so a grandchild at level 2 gets four leading
      // spaces.
      var info = new string(' ', level * 2) + parent.ToString();
      var fe = parent as FrameworkElement;
      if (fe != null)
        {
        if (!string.IsNullOrEmpty(fe.Name))
          info += ", Name = " + fe.Name;

        var vsp = parent as VirtualizingStackPanel;
        if (vsp != null)
          {
          var owner = ItemsControl.GetItemsOwner(vsp);
          VirtualizingStackPanel.GetIsVirtualizing(owner);
          var scrollOwner = vsp.ScrollOwner;
          info += ", IsItemsHost = " + Convert.ToString(vsp.IsItemsHost);
          var type = vsp.GetType();
          // These properties are non-public, so they are found by reflection and appended only
          // when the lookup returns a property.
          var property = type.GetProperty("IsVirtualizing", BindingFlags.NonPublic | BindingFlags.Instance);
          if (property != null)
            info += ", IsVirtualizing = " + Convert.ToString(property.GetValue(vsp, null));
          property = type.GetProperty("IsScrolling", BindingFlags.NonPublic | BindingFlags.Instance);
          if (property != null)
            info += ", IsScrolling = " + Convert.ToString(property.GetValue(vsp, null));
          }
        }

      var async = parent as ListViewItem;
      if (async != null)
        return;

      var childrenCount = VisualTreeHelper.GetChildrenCount(parent);
      for (var i = 0; i < childrenCount; i++)
        {
        var child = VisualTreeHelper.GetChild(parent, i);
        PrintAllVisualChildren(child, level + 1);
        }
      }
    }
  }
