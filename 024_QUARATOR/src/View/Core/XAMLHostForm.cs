using System;
using System.ComponentModel;
using QUARATOR.View.Core;
using QUARATOR.Core.RScript;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Forms.Integration;
using System.Drawing;
using System.Windows.Forms;
using QUARATOR.Core.GuptaInterop;
using QUARATOR.View.Core.Mdi;
using Size = System.Drawing.Size;
#if !UAPGENERATOR
using QUARATOR.Core;
#endif
namespace QUARATOR.View.Core
{
    public class XAMLHostForm : RMdiChildForm
    {
        #region Initialize elements
        private static readonly object EVENT_APPLICATIONACTIVATED = new object();
        private static readonly object EVENT_APPLICATIONDEACTIVATED = new object();
        private static readonly object EVENT_APPLICATIONLOCATIONCHANGED = new object();

        #endregion
        #region Variables

        private bool m_UserHorizontalChangedSize;
        private bool m_UserVerticalChangedSize;

        #endregion
        #region Constructors

        public XAMLHostForm()
        {
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.CacheText, true);
            InitializeComponent();
            this.ActiveControl = this.elementHost1;
            
        }
        protected override void OnPaint(PaintEventArgs e) { }
        protected override void OnPaintBackground(PaintEventArgs pevent) { }
        private RMdiChild ChildXAMLContent
        {
            get
            {
                return this.elementHost1.Child as RMdiChild;
            }
        }
        public XAMLHostForm(Object xamlContent)
            : this()
        {
            if (xamlContent is RMdiChild)
            {
                this.HostMdiChild(xamlContent as RMdiChild);
                return;
            }
            else if (xamlContent is FrameworkElement)
            {
                HostFrameworkElement(xamlContent as FrameworkElement);
                return;
            }

            this.elementHost1.Child = xamlContent as System.Windows.UIElement;
        }
        public bool UserHorizontalChangedSize
        {
            get { return m_UserHorizontalChangedSize; }
            set
            {
                if (m_UserHorizontalChangedSize != value)
                {
                    m_UserHorizontalChangedSize = value;
                    if (value)
                    {
                        var c = this.ChildXAMLContent;
                        if (c != null)
                        {
                            c.ClearWidthAndHeightNew();
                        }

                    }
                }
            }
        }
        public bool UserVerticalChangedSize
        {
            get { return m_UserVerticalChangedSize; }
            set
            {
                if (m_UserVerticalChangedSize != value)
                {
                    m_UserVerticalChangedSize = value;
                    if (value)
                    {
                        var c = this.ChildXAMLContent;
                        if (c != null)
                        {
                            c.ClearWidthAndHeightNew();
                        }

                    }
                }
            }
        }
        #endregion

        #region Public Events



        public event EventHandler ApplicationActivated
        {
            add
            {
                this.Events.AddHandler(EVENT_APPLICATIONACTIVATED, value);
            }
            remove
            {
                this.Events.RemoveHandler(EVENT_APPLICATIONACTIVATED, value);
            }
        }
        public event EventHandler ApplicationDeactivated
        {
            add
            {
                this.Events.AddHandler(EVENT_APPLICATIONDEACTIVATED, value);
            }
            remove
            {
                this.Events.RemoveHandler(EVENT_APPLICATIONDEACTIVATED, value);
            }
        }
        public event EventHandler ApplicationLocationChanged
        {
            add { Events.AddHandler(EVENT_APPLICATIONLOCATIONCHANGED, value); }
            remove
            {
                Events.RemoveHandler(EVENT_APPLICATIONLOCATIONCHANGED, value);
            }
        }
        #endregion
        #region On Events
        protected virtual void OnApplicationActivated(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[EVENT_APPLICATIONACTIVATED];
            if (handler != null)
                handler(this, e);
        }
        protected virtual void OnApplicationDeactivated(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[EVENT_APPLICATIONDEACTIVATED];
            if (handler != null)
                handler(this, e);
        }
        protected virtual void OnApplicationLocationChanged(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[EVENT_APPLICATIONLOCATIONCHANGED];
            if (handler != null)
                handler(this, e);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
        }
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (this.ClientSize == this.elementHost1.Size)
            {
            }
            else
                this.elementHost1.Size = this.ClientSize;//let the content change the actual size
        }
        #endregion
        #region public methods

        internal void SetChildWindowState(Int32 wParam)
        {
            var c = this.ChildXAMLContent;
            if (c != null)
            {
                if (wParam == 2)//SIZE_MAXIMIZED
                {
                    this.UserHorizontalChangedSize = true;
                    this.UserVerticalChangedSize = true;
                    c.WindowState = System.Windows.WindowState.Maximized;
                    return;
                }
                else if (wParam == 1)//SIZE_MINIMIZED
                {
                    c.WindowState = System.Windows.WindowState.Minimized;
                    return;
                }
                c.WindowState = System.Windows.WindowState.Normal;
            }
        }

        #endregion
        #region Tollfereeg

        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case 0x0005://WM_SIZE
                    this.SetChildWindowState(m.WParam.ToInt32());
                    break;
                case 0x0214://WM_SIZING

                    switch (m.WParam.ToInt32())
                    {
                        case 1:
                        case 2:
                            this.UserHorizontalChangedSize = true;
                            break;
                        case 3:
                        case 6:
                            this.UserVerticalChangedSize = true;
                            break;
                        default:
                            this.UserHorizontalChangedSize = true;
                            this.UserVerticalChangedSize = true;
                            break;
                    }
                    return;
            }
            base.WndProc(ref m);
        }

        private void HostFrameworkElement(FrameworkElement xamlContent)
        {

            var controlContent = xamlContent as FrameworkElement;
            Size minSize = new Size();
            Size maxSize = new Size();
            Size desiredSize = new Size();

            if (controlContent != null)
            {
                if (controlContent.MaxWidth > 0 && controlContent.MaxWidth < double.PositiveInfinity)
                    maxSize.Width = RMdiChildForm.ConvertToPixel(controlContent.MaxWidth);

                if (controlContent.MaxHeight > 0 && controlContent.MaxHeight < double.PositiveInfinity)
                    maxSize.Height = RMdiChildForm.ConvertToPixel(controlContent.MaxHeight);


                //using the max width and height initiate the measurement
                System.Windows.Size measureSize = new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity);

                if (!maxSize.IsEmpty)
                    measureSize = new System.Windows.Size(maxSize.Width > 0 ? controlContent.MaxWidth : double.PositiveInfinity, maxSize.Height > 0 ? controlContent.MaxHeight : double.PositiveInfinity);


                controlContent.Measure(measureSize);

                if (controlContent.MinWidth > 0 && controlContent.MinWidth < double.PositiveInfinity)
                    minSize.Width = RMdiChildForm.ConvertToPixel(controlContent.MinWidth);

                if (controlContent.MinHeight > 0 && controlContent.MinHeight < double.PositiveInfinity)
                    minSize.Height = RMdiChildForm.ConvertToPixel(controlContent.MinHeight);

                if (controlContent.Width > 0 && controlContent.Width < double.PositiveInfinity)
                {
                    desiredSize.Width = RMdiChildForm.ConvertToPixel(controlContent.Width);
                }
                else
                {
                    desiredSize.Width = RMdiChildForm.ConvertToPixel(controlContent.DesiredSize.Width);
                }

                if (controlContent.Height > 0 && controlContent.Height < double.PositiveInfinity)
                {
                    desiredSize.Height = RMdiChildForm.ConvertToPixel(controlContent.Height);
                }
                else
                {

                    desiredSize.Height = RMdiChildForm.ConvertToPixel(controlContent.DesiredSize.Height);
                }
                //the desired width is not made to fit it's min width or max width as the windows doesnt do that too!
                //so if the min width is larger than desired width then to prevent a sharp pip after the resizing fix the desired size to min size!
                //yes thats correct by doing this we use the white space within the main container to avoid that sharp pip!
                if (desiredSize.Width < minSize.Width)
                    desiredSize.Width = minSize.Width;
                if (desiredSize.Height < minSize.Height)
                    desiredSize.Height = minSize.Height;

                //this will ensure when the control is rehosted it take exactly the type of size we are looking for!
                controlContent.Width = double.NaN;
                controlContent.Height = double.NaN;
            }

            this.MinimumSize = minSize;
            this.MaximumSize = maxSize;
            this.ClientSize = desiredSize;

            this.elementHost1.Child = xamlContent;
        }
        private void HostMdiChild(RMdiChild xamlContent)
        {
            Size minSize = new Size();
            Size maxSize = new Size();
            Size clientSize = new Size();
            Size defaultChildSize;
            if (GuptaMDIContainerWindow.GuptaMDIMainWindow != null)
            {
                defaultChildSize = GuptaMDIContainerWindow.GuptaMDIMainWindow.MDINaturalWindow.GetDefaultChildWindowSize();
            }
            else
            {
                defaultChildSize = new Size()
                {
                    Width=600,
                    Height=400
                };
            }

            Size desiredSize = new Size(defaultChildSize.Width, defaultChildSize.Height);
            if (xamlContent != null)
            {
                if (xamlContent.MaxWidth > 0 && xamlContent.MaxWidth < double.PositiveInfinity)
                    maxSize.Width = RMdiChildForm.ConvertToPixel(xamlContent.MaxWidth);

                if (xamlContent.MaxHeight > 0 && xamlContent.MaxHeight < double.PositiveInfinity)
                    maxSize.Height = RMdiChildForm.ConvertToPixel(xamlContent.MaxHeight);

                if (xamlContent.MinWidth > 0 && xamlContent.MinWidth < double.PositiveInfinity)
                    minSize.Width = RMdiChildForm.ConvertToPixel(xamlContent.MinWidth);

                if (xamlContent.MinHeight > 0 && xamlContent.MinHeight < double.PositiveInfinity)
                    minSize.Height = RMdiChildForm.ConvertToPixel(xamlContent.MinHeight);

                if (xamlContent.Width > 0 && xamlContent.Width < double.PositiveInfinity)
                    desiredSize.Width = RMdiChildForm.ConvertToPixel(xamlContent.Width);

                if (xamlContent.Height > 0 && xamlContent.Height < double.PositiveInfinity)
                    desiredSize.Height = RMdiChildForm.ConvertToPixel(xamlContent.Height);

                System.Windows.Size measureSize = new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity);

                xamlContent.Measure(measureSize);

                System.Windows.Size wpfDesiredSize = xamlContent.DesiredSize;
                clientSize.Width = RMdiChildForm.ConvertToPixel(Math.Ceiling(wpfDesiredSize.Width));
                wpfDesiredSize = xamlContent.DesiredSize;
                clientSize.Height = RMdiChildForm.ConvertToPixel(Math.Ceiling(wpfDesiredSize.Height));

                if (xamlContent.SizeToContent != System.Windows.SizeToContent.Manual)
                {
                    if (xamlContent.SizeToContent == System.Windows.SizeToContent.WidthAndHeight ||
                        xamlContent.SizeToContent == System.Windows.SizeToContent.Width) 
                    {
                        wpfDesiredSize = xamlContent.DesiredSize;
                        desiredSize.Width = RMdiChildForm.ConvertToPixel(wpfDesiredSize.Width);                        
                    }

                    if (xamlContent.SizeToContent == System.Windows.SizeToContent.WidthAndHeight ||
                        xamlContent.SizeToContent == System.Windows.SizeToContent.Height)
                    {
                        wpfDesiredSize = xamlContent.DesiredSize;
                        desiredSize.Height = RMdiChildForm.ConvertToPixel(wpfDesiredSize.Height);
                    }
                }

                if (GuptaMDIContainerWindow.GuptaMDIMainWindow != null)
                {
                    switch (xamlContent.ResizeMode)
                    {
                        case System.Windows.ResizeMode.CanResize:
                        case System.Windows.ResizeMode.CanResizeWithGrip:
                            if (desiredSize.Width > 0)
                            {
                                clientSize.Width = desiredSize.Width;
                            }
                            else
                            {
                                clientSize.Width = defaultChildSize.Width;
                            }
                            if (desiredSize.Height > 0)
                            {
                                clientSize.Height = desiredSize.Height;
                            }
                            else
                            {
                                clientSize.Height = defaultChildSize.Height;
                            }
                            break;
                        case System.Windows.ResizeMode.NoResize:
                            this.MinimizeBox = false;
                            this.MaximizeBox = false;
                            this.FormBorderStyle = FormBorderStyle.Fixed3D;
                            minSize.Width = clientSize.Width;
                            minSize.Height = clientSize.Height;
                            break;
                        case System.Windows.ResizeMode.CanMinimize:
                            this.MaximizeBox = false;
                            this.FormBorderStyle = FormBorderStyle.Fixed3D;
                            if (maxSize.Width > clientSize.Width)
                                maxSize.Width = clientSize.Width;

                            if (maxSize.Height > clientSize.Height)
                                maxSize.Height = clientSize.Height;

                            minSize.Width = clientSize.Width;
                            minSize.Height = clientSize.Height;
                            break;
                    }
                }
            }
            clientSize.Height += 1;//add a bit more area to avoid scrollbar

            this.MinimumSize = minSize;

            if (!maxSize.IsEmpty)
            {

                var primaryScreen = Screen.PrimaryScreen;
                if (maxSize.Width <= 0)
                    maxSize.Width=primaryScreen.WorkingArea.Width;
                if (maxSize.Height <= 0)
                    maxSize.Height=primaryScreen.WorkingArea.Height;

                //we need to make sure there is enough room for width or min size incase it maximized!
                this.MaximumSize = new Size(Math.Max(maxSize.Width, minSize.Width), Math.Max(maxSize.Height, minSize.Height));

            }
            
            this.UserHorizontalChangedSize = xamlContent.HorizontalSizeToContentOnlyOnce;
            this.UserVerticalChangedSize = xamlContent.VerticalSizeToContentOnlyOnce;

            this.ClientSize = clientSize;

            System.Windows.Data.Binding heightBinding = System.Windows.Data.BindingOperations.GetBinding(xamlContent, FrameworkElement.HeightProperty);
            System.Windows.Data.Binding widthBinding = System.Windows.Data.BindingOperations.GetBinding(xamlContent, FrameworkElement.WidthProperty);

            xamlContent.ClearWidthAndHeightNew2();
            this.elementHost1.Child = xamlContent;

            if (heightBinding != null && System.Windows.Data.BindingOperations.GetBinding(xamlContent, FrameworkElement.HeightProperty) == null)
                xamlContent.SetBinding(FrameworkElement.HeightProperty, heightBinding);

            if (widthBinding != null && System.Windows.Data.BindingOperations.GetBinding(xamlContent, FrameworkElement.WidthProperty) == null)
                xamlContent.SetBinding(FrameworkElement.WidthProperty, widthBinding);

        }

        #endregion

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;

        private QUARATOR.Controls.RElementHostNew elementHost1;

        private void InitializeComponent()
        {
            this.elementHost1 = new QUARATOR.Controls.RElementHostNew();
            this.SuspendLayout();
            // 
            // elementHost1
            // 
            this.elementHost1.BackColor = System.Drawing.SystemColors.Control;
            this.elementHost1.Child = null;
            this.elementHost1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementHost1.Location = new System.Drawing.Point(0, 0);
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Size = new System.Drawing.Size(292, 266);
            this.elementHost1.TabIndex = 0;
            this.elementHost1.Text = "elementHost1";
            // 
            // XAMLHostForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.Controls.Add(this.elementHost1);
            this.Name = "XAMLHostForm";
            this.Text = "XAMLHostForm";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
