using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Markup;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection;

namespace QUARATOR.Controls.Xaml
{
    /// <summary>
    /// A Windows Forms window that shows a report's filter (its XAML form) over the parameters of
    /// the report's collection. Applying the filter raises FilterChanged; closing it from the
    /// filter closes the window.
    /// </summary>
    public class RFilterForm : RForm
    {
        private ElementHost m_Host;
        private ParameterViewModelBase m_ViewModel;

        /// <summary>
        /// Raised when the user applies the filter.
        /// </summary>
        public event EventHandler FilterChanged;

        /// <summary>
        /// Whether the check boxes of the filter take the focus on Tab.
        /// </summary>
        public bool isTabStopCheckBox { get; set; }

        public RFilterForm()
        {
            isTabStopCheckBox = true;
            m_Host = new ElementHost();
            m_Host.Dock = System.Windows.Forms.DockStyle.Fill;
            Controls.Add(m_Host);
        }

        /// <summary>
        /// Builds the filter from its XAML and binds it to the parameters of the collection (or,
        /// without one, of a collection made from the report).
        /// </summary>
        public void Init(string xaml, CydaLixReport report, CYDALIXCollection collection)
        {
            if (collection == null)
                collection = new CYDALIXCollection(report);
            if (m_ViewModel != null)
            {
                m_ViewModel.NextEvent -= ViewModel_NextEvent;
                m_ViewModel.CloseEvent -= ViewModel_CloseEvent;
            }
            m_ViewModel = ParameterViewModelHelper.MadeViewModel_(null, collection);
            m_ViewModel.NextEvent += ViewModel_NextEvent;
            m_ViewModel.CloseEvent += ViewModel_CloseEvent;

            FrameworkElement element = string.IsNullOrWhiteSpace(xaml) ? null : XamlReader.Parse(xaml) as FrameworkElement;
            if (element != null)
            {
                element.DataContext = m_ViewModel;
                if (!isTabStopCheckBox)
                    SetCheckBoxesTabStop(element);
            }
            m_Host.Child = element;
        }

        private static void SetCheckBoxesTabStop(DependencyObject parent)
        {
            foreach (object child in LogicalTreeHelper.GetChildren(parent))
            {
                CheckBox checkBox = child as CheckBox;
                if (checkBox != null)
                    checkBox.IsTabStop = false;
                DependencyObject dependencyChild = child as DependencyObject;
                if (dependencyChild != null)
                    SetCheckBoxesTabStop(dependencyChild);
            }
        }

        private void ViewModel_NextEvent(object sender, EventArgs e)
        {
            EventHandler handler = FilterChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private void ViewModel_CloseEvent(object sender, EventArgs e)
        {
            Close();
        }
    }
}
