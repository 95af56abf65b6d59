/*
 * Keeps adorners drawn over a scroll viewer's content up to date by refreshing the content
 * presenter's adorner layer on each arrange pass, before normal arrangement.
 */
using System.Windows;
using System.Windows.Controls;

namespace QUARATOR.View.Core
{
    public class ScrollViewerEx : ScrollViewer
    {
        private ScrollContentPresenter m_ScrollContentPresenter;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The template part is looked up by name; it stays null if the template has no such
            // part, and ArrangeOverride checks for that.
            m_ScrollContentPresenter = GetTemplateChild("PART_ScrollContentPresenter") as ScrollContentPresenter;
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            if (m_ScrollContentPresenter != null)
            {
                m_ScrollContentPresenter.AdornerLayer.Update();
            }
            return base.ArrangeOverride(arrangeSize);
        }
    }
}
