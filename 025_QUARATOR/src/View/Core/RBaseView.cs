/*
 * Base for views that have no window: show, hide, close and activate do nothing, GetXAML returns
 * an empty string, and only the data context, container and long-action flag and text are kept.
 */
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;
using Point = System.Windows.Point;

namespace QUARATOR.View.Core
{
    internal abstract class RBaseView : ObservableObject, IView
    {     
        public void Close() { }

        public void Show() { }

        public void Hide() { }    

        public IViewModel DataContext { get; set; }

        public IAddChild ViewContainer { get; set; }

        public void Activate() { }

        public bool IsLongAction { get; set; }

        public string LongActionText { get; set; }

        SizeToContent IView.SizeToContent { get { return SizeToContent.Manual; } }


        public string GetXAML() { return string.Empty; }
    }
}
