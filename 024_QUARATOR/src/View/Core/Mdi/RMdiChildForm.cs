using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Markup;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.View.Core.Mdi
{
    /// <summary>
    /// Windows Forms window shown as a child of the MDI host; it is also the view of an activity.
    /// </summary>
    public class RMdiChildForm : System.Windows.Forms.Form, IView
    {
        private static float? s_DpiX;
        private IViewModel m_DataContext;
        private IAddChild m_ViewContainer;
        private bool m_IsLongAction;
        private string m_LongActionText;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Converts a WPF length (device-independent units of 1/96 inch) to screen pixels.
        /// </summary>
        public static int ConvertToPixel(double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
                return 0;
            return (int)Math.Round(value * DpiX / 96.0);
        }

        private static float DpiX
        {
            get
            {
                if (s_DpiX == null)
                {
                    using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
                        s_DpiX = g.DpiX;
                }
                return s_DpiX.Value;
            }
        }

        /// <summary>
        /// The largest client size that the MDI host has offered for the maximized form.
        /// </summary>
        public System.Drawing.Size DynamicMaxSize { get; set; }

        /// <summary>
        /// Window state of the WPF content hosted in the form.
        /// </summary>
        public System.Windows.WindowState XAMLWindowState
        {
            get
            {
                RMdiChild child = FindMdiChild(this);
                return child == null ? System.Windows.WindowState.Normal : child.WindowState;
            }
        }

        /// <summary>
        /// The WPF content of the form: the child of the first WPF host control (a control with a
        /// Child property, such as an ElementHost) that holds an RMdiChild.
        /// </summary>
        private static RMdiChild FindMdiChild(Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                System.Reflection.PropertyInfo childProperty = control.GetType().GetProperty("Child");
                RMdiChild child = childProperty == null ? null : childProperty.GetValue(control, null) as RMdiChild;
                if (child == null)
                    child = FindMdiChild(control);
                if (child != null)
                    return child;
            }
            return null;
        }

        #region IView

        public IViewModel DataContext
        {
            get { return m_DataContext; }
            set
            {
                m_DataContext = value;
                if (value != null && value.Title != null)
                    Text = value.Title;
                RMdiChild child = FindMdiChild(this);
                if (child != null)
                    child.DataContext = value;
                RaisePropertyChanged("DataContext");
            }
        }

        public IAddChild ViewContainer
        {
            get { return m_ViewContainer; }
            set
            {
                m_ViewContainer = value;
                RaisePropertyChanged("ViewContainer");
            }
        }

        public bool IsLongAction
        {
            get { return m_IsLongAction; }
            set
            {
                m_IsLongAction = value;
                UseWaitCursor = value;
                RaisePropertyChanged("IsLongAction");
            }
        }

        public string LongActionText
        {
            get { return m_LongActionText; }
            set
            {
                m_LongActionText = value;
                RaisePropertyChanged("LongActionText");
            }
        }

        SizeToContent IView.SizeToContent
        {
            get { return SizeToContent.Manual; }
        }

        public string GetXAML()
        {
            RMdiChild child = FindMdiChild(this);
            return child == null ? string.Empty : XamlWriter.Save(child);
        }

        #endregion

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
