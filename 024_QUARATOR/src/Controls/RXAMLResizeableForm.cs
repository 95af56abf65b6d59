/*
 * Hosts a WPF element inside this form and sizes the client area to fit it. Setting RootVisual
 * stores the value and unwraps a Window to its Content. It then measures the element with
 * unbounded space, converts its desired size to pixels and adds GetAdditionalSize. Finally it
 * hands the element to rElementHost1 and calls OnXAMLChanged. When the handle is destroyed, the
 * stored root is cleared before CYDALIXForm releases its connection. The static
 * GetAllVisualChildren helpers flatten a visual tree into one list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows;

namespace QUARATOR.Controls
{
    /// <summary>
    /// SQL-форма, отображающая XAML-содержимое
    /// и подстраивающая свой размер под его желаемый размер
    /// </summary>
    public class RXAMLResizeableForm : CYDALIXForm
    {
        /// <summary>
        /// Элемент, в котором размещается XAML-содержимое
        /// </summary>
        public RElementHost rElementHost1;
        private FrameworkElement m_RootVisual;

        /// <summary>
        /// конструктор
        /// </summary>
        public RXAMLResizeableForm()
        {
            m_RootVisual = null;
            this.ShowInTaskbar = false;
            InitializeComponent();
        }
        /// <summary>
        /// Корневой визуальный элемент формы
        /// </summary>
        public FrameworkElement RootVisual
        {
            get { return m_RootVisual; }
            set
            {
                SetRootVisual(value);
            }
        }
        private void SetRootVisual(FrameworkElement rootVisual)
        {
            // The value passed is kept as is, even a Window or null, so the getter returns exactly
            // what was set.
            m_RootVisual = rootVisual;
            FrameworkElement el = rootVisual;
            Window window = rootVisual as Window;
            if (window != null)
            {
                el = window.Content as FrameworkElement;
            }
            // With null input, or a Window whose Content is not a FrameworkElement, the method
            // stops here and leaves the form size and host unchanged.
            if (el == null)
                return;
            // Measuring against infinite space makes DesiredSize the element's natural size rather
            // than one clipped to the current form.
            System.Windows.Size size = new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity);
            el.Measure(size);
            int w = QUARATOR.View.Core.Mdi.RMdiChildForm.ConvertToPixel(el.DesiredSize.Width);
            int h = QUARATOR.View.Core.Mdi.RMdiChildForm.ConvertToPixel(el.DesiredSize.Height);
            // A zero dimension falls back to the form's DefaultSize, so an element with no desired
            // width still gets a usable client width.
            if (w == 0) w = DefaultSize.Width;
            if (h == 0) h = DefaultSize.Height;
            // For a content pixel size of 300x200 and an additional size of (0, 40), the client
            // area becomes 300x240.
            System.Drawing.Size additionalSize = GetAdditionalSize();
            this.ClientSize = new System.Drawing.Size(w + additionalSize.Width, h + additionalSize.Height);
            if (el != null)
            {
                // The host receives the unwrapped content, never the Window itself.
                rElementHost1.RootVisual = el;
                OnXAMLChanged(el);
            }
        }
        /// <summary>
        /// Закрытие формы
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
        }
        /// <summary>
        /// В случае переопределения данного класса необходимо вызвать 
        /// метод базового класса RXAMLResizeableForm
        /// </summary>
        /// <param name="rootVisual"></param>
        protected virtual void OnXAMLChanged(FrameworkElement rootVisual)
        {

        }
        /// <summary>
        /// Сбрасываем корневой элемент при уничтожении окна
        /// </summary>
        /// <param name="e"></param>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            // After this, RootVisual reads null until it is set again.
            m_RootVisual = null;
            base.OnHandleDestroyed(e);
        }

        /// <summary>
        /// Subclasses override this to reserve extra client width and height beyond the XAML
        /// content; the default adds nothing.
        /// </summary>
        protected virtual System.Drawing.Size GetAdditionalSize()
        {
            return new System.Drawing.Size(0, 0);
        }
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.rElementHost1 = new RElementHost();
            this.SuspendLayout();
            // 
            // rElementHost1
            // 
            this.rElementHost1.AutoSize = true;
            this.rElementHost1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.rElementHost1.BackColor = System.Drawing.SystemColors.Control;
            this.rElementHost1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rElementHost1.Location = new System.Drawing.Point(0, 0);
            this.rElementHost1.Name = "rElementHost1";
            this.rElementHost1.RootVisual = null;
            this.rElementHost1.Size = new System.Drawing.Size(292, 266);
            this.rElementHost1.TabIndex = 0;
            // 
            // RXAMLResizeableForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.Controls.Add(this.rElementHost1);
            this.Name = "RXAMLResizeableForm";
            this.Text = "XAML Form";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        #region Здесь обёртка над визуал элементом
        /// <summary>
        /// Возвращает элемент и все его визуальные потомки
        /// </summary>
        public static List<DependencyObject> GetAllVisualChildren(DependencyObject parent)
        {
            // The capacity of 100 only presizes the list, which grows as needed.
            List<DependencyObject> result = new List<DependencyObject>(100);
            GetAllVisualChildren(parent, result);
            return result;
        }
        /// <summary>
        /// Рекурсивно добавляет элемент и его визуальные потомки в список
        /// </summary>
        private static void GetAllVisualChildren(DependencyObject parent, List<DependencyObject> result)
        {
            // The parent is added before recursing, so the list is in pre-order: each element,
            // then its children's subtrees in index order.
            result.Add(parent);
            int count = System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject v = System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
                GetAllVisualChildren(v, result);
            }
        }
        #endregion
    }
}
