/*
 * A list view that, when its template is applied, finds the first ScrollViewer in its visual tree
 * and sets Cycle directional navigation on that viewer's PART_ScrollContentPresenter, so arrow
 * keys wrap between the last and first items. FindVisualChild walks the tree depth-first and
 * applies the template of any control that has no visual children yet, so parts of templates not
 * yet built can still be found.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using QUARATOR.Controls.Base;

namespace QUARATOR.Controls.Xaml {


   public class RListView : RBaseListView {
        public override void OnApplyTemplate()
        {
            // The search starts at the list view itself and runs before base.OnApplyTemplate.
            ScrollViewer scroll = this.FindVisualChild<ScrollViewer>(this);
            if (scroll != null) {
                scroll.ApplyTemplate();
                var temp = scroll.Template;
                ScrollContentPresenter content =
            temp.FindName("PART_ScrollContentPresenter", scroll) as ScrollContentPresenter;
                if (content != null)
                {
                    KeyboardNavigation.SetDirectionalNavigation(content, KeyboardNavigationMode.Cycle);
                }
            }
            base.OnApplyTemplate();
        }
      
    
        //Рекурсивный метод, который решит проблему, когда не можем получить визуальный адрес объекта сразу
        //после использования метода ApplyTemplate();
        //Чтобы любой элемент, в визуальном дереве - объект, наследуемый от DependencyObject. В следствии
        //этого метод очень практический. 
        private childItem FindVisualChild<childItem>(DependencyObject obj)
                    where childItem : DependencyObject
        {
            int count = VisualTreeHelper.GetChildrenCount(obj);
            // A control with no children may just not have built its template yet, so the template
            // is applied and the children are counted again.
            if (count == 0)
            {
                if (obj is Control c)
                {
                    c.ApplyTemplate();
                    count = VisualTreeHelper.GetChildrenCount(obj);
                }
            }
            // Depth first: each child is checked before its descendants, and the first match found
            // is returned; null means no match anywhere below obj.
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is childItem)
                    return (childItem)child;
                else
                {
                    childItem childOfChild = FindVisualChild<childItem>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            return null;
        }
    }

}
