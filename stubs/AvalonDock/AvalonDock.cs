// Stand-in for the AvalonDock docking library: a DockingManager that shows its DocumentPane as tabs,
// and DockableContent panels that are shown there as documents and brought to the front. No floating,
// docking to sides, layout saving or themes.
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Markup;

namespace AvalonDock
{
    /// <summary>Hosts one pane of documents (its content).</summary>
    [ContentProperty("Content")]
    public class DockingManager : ContentControl
    {
        /// <summary>Raised before a document is closed; setting Cancel keeps it open.</summary>
        public event CancelEventHandler DocumentClosing;

        internal DocumentPane DocumentPane
        {
            get
            {
                DocumentPane pane = Content as DocumentPane;
                if (pane == null)
                {
                    pane = new DocumentPane();
                    Content = pane;
                }
                return pane;
            }
        }
    }

    /// <summary>The tabbed area that holds the documents.</summary>
    public class DocumentPane : TabControl
    {
    }

    /// <summary>A panel that can be shown as a document (a tab) of a DockingManager.</summary>
    public class DockableContent : TabItem
    {
        private DocumentPane _pane;

        /// <summary>Adds this panel to the manager's document pane, once.</summary>
        public void ShowAsDocument(DockingManager manager)
        {
            DocumentPane pane = manager.DocumentPane;
            if (_pane != pane)
            {
                if (_pane != null)
                    _pane.Items.Remove(this);
                pane.Items.Add(this);
                _pane = pane;
            }
        }

        /// <summary>Selects this panel in the pane that shows it and gives it the focus.</summary>
        public void Activate()
        {
            IsSelected = true;
            Focus();
        }
    }
}
