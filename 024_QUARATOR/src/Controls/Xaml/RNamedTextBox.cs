/*
 * A templated control that shows a description next to a value. It exposes column widths, styles,
 * border thickness, read-only state and the two strings as dependency properties for the template
 * to use. When the template is applied, PerfectWidth is bound one-way to the ActualWidth of the
 * first column of the template's PART_Grid, so PerfectWidth reports that column's measured width.
 */
#region using...

using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

#endregion

namespace QUARATOR.Controls.Xaml
{
    public class RNamedTextBox : Control
    {
        public RNamedTextBox()
        {
            AllowDrop = false; // у TextBox по умолчанию true!?!
        }

        /// <summary>
        /// The NaN default stands until the binding made in OnApplyTemplate supplies the measured
        /// column width.
        /// </summary>
        public static readonly DependencyProperty PerfectWidthProperty =
        DependencyProperty.Register("PerfectWidth", typeof(double), typeof(RNamedTextBox),
         new UIPropertyMetadata(double.NaN, OnPerfectWidthChanged));

        /// <summary>
        /// Ширина для красивого отображения labels...
        /// </summary>
        public double PerfectWidth
        {
            get { return (double)GetValue(PerfectWidthProperty); }
            set { SetValue(PerfectWidthProperty, value); }
        }

        private bool flag = false;
        public static void OnPerfectWidthChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var rNamedTextBox = sender as RNamedTextBox;
            if (!rNamedTextBox.flag)
            {
                rNamedTextBox.flag = true;
                var perfectWidth = rNamedTextBox.PerfectWidth;
                var newActualWidth = (double)e.OldValue;
                rNamedTextBox.flag = false;
            }
        }

        /// <summary>
        /// Both column widths default to Auto, so the columns size to their content unless these
        /// properties are set.
        /// </summary>
        public static readonly DependencyProperty FirstColumnWidthProperty =
        DependencyProperty.Register("FirstColumnWidth", typeof(GridLength), typeof(RNamedTextBox),
         new UIPropertyMetadata(GridLength.Auto, OnFirstColumnWidthChanged));

        public GridLength FirstColumnWidth
        {
            get { return (GridLength)GetValue(FirstColumnWidthProperty); }
            set { SetValue(FirstColumnWidthProperty, value); }
        }

        public static void OnFirstColumnWidthChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        public static readonly DependencyProperty SecondColumnWidthProperty =
        DependencyProperty.Register("SecondColumnWidth", typeof(GridLength), typeof(RNamedTextBox),
         new UIPropertyMetadata(GridLength.Auto, OnSecondColumnWidthChanged));

        public GridLength SecondColumnWidth
        {
            get { return (GridLength)GetValue(SecondColumnWidthProperty); }
            set { SetValue(SecondColumnWidthProperty, value); }
        }

        public static void OnSecondColumnWidthChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        public static readonly DependencyProperty DescriptionBoxStyleProperty =
        DependencyProperty.Register("DescriptionBoxStyle", typeof(Style), typeof(RNamedTextBox),
         new UIPropertyMetadata(null));
        public Style DescriptionBoxStyle
        {
            get { return (Style)GetValue(DescriptionBoxStyleProperty); }
            set { SetValue(DescriptionBoxStyleProperty, value); }
        }

        public static readonly DependencyProperty ValueBoxStyleProperty =
        DependencyProperty.Register("ValueBoxStyle", typeof(Style), typeof(RNamedTextBox),
         new UIPropertyMetadata(null));
        public Style ValueBoxStyle
        {
            get { return (Style)GetValue(ValueBoxStyleProperty); }
            set { SetValue(ValueBoxStyleProperty, value); }
        }

        public static readonly DependencyProperty TextBoxBorderThicknessProperty =
        DependencyProperty.Register("TextBoxBorderThickness", typeof(Thickness), typeof(RNamedTextBox),
         new UIPropertyMetadata(default(Thickness)));
        public Thickness TextBoxBorderThickness
        {
            get { return (Thickness)GetValue(TextBoxBorderThicknessProperty); }
            set { SetValue(TextBoxBorderThicknessProperty, value); }
        }

        /// <summary>
        /// Defaults to true, so the control is read-only unless this is set to false.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
        DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(RNamedTextBox),
         new UIPropertyMetadata(true));
        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public static readonly DependencyProperty DescriptionProperty =
        DependencyProperty.Register("Description", typeof(string), typeof(RNamedTextBox),
         new UIPropertyMetadata(string.Empty));
        public string Description
        {
            get { return (string)GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }

        /// <summary>
        /// Value and Description default to the empty string, not null.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
        DependencyProperty.Register("Value", typeof(string), typeof(RNamedTextBox),
         new UIPropertyMetadata(string.Empty));
        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }


        /// <summary>
        /// Points the default style key at this type so that a theme style keyed by RNamedTextBox
        /// supplies its template.
        /// </summary>
        static RNamedTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RNamedTextBox), new FrameworkPropertyMetadata(typeof(RNamedTextBox)));
        }


        /// <summary>
        /// The template must contain a Grid named PART_Grid with at least one column definition.
        /// Otherwise the cast, the null access or the index at ColumnDefinitions[0] throws.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            var style = this.Template;
            var girs = (System.Windows.Controls.Grid)style.FindName("PART_Grid", this);
            var column = girs.ColumnDefinitions[0];
            Binding breadth = new Binding("ActualWidth");
            breadth.Source = column;
            breadth.Mode = BindingMode.OneWay;

            // A later local assignment to PerfectWidth replaces this binding. After that, the
            // property no longer follows the column width.
            BindingOperations.SetBinding(this, PerfectWidthProperty, breadth);
        }
    }
}
