using System;
using System.Windows;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using System.Windows.Controls;
using System.Windows.Markup;
using QUARATOR.Core;

namespace QUARATOR.Controls.Xaml.SpecialControls
{
	/// <summary>
	/// Interaction logic for RCompareProperty.xaml
	/// </summary>
	public partial class RComparePropertyControl : UserControl
	{
        private RComparePropertyModel _comparePropertyModel;
        public RComparePropertyModel ComparePropertyModel
        {
            // The first read creates the model and makes it the DataContext. Every change callback
            // goes through here, so setting any dependency property installs the model.
            get
            {
                if (_comparePropertyModel == null)
                {
                    _comparePropertyModel = new RComparePropertyModel();
                    this.DataContext = _comparePropertyModel;
                }
                return _comparePropertyModel;
            }
        }

        #region CompareResalt

        public static readonly DependencyProperty CompareResaltProperty =
            DependencyProperty.Register(
                "CompareResalt", typeof(RCompareResalt),
                typeof(RComparePropertyControl),
                new UIPropertyMetadata(
                    null,
                    OnCompareResaltChanged));

        public RCompareResalt CompareResalt
        {
            get { return (RCompareResalt)GetValue(CompareResaltProperty); }
            set { SetValue(CompareResaltProperty, value); }
        }

        static void OnCompareResaltChanged(DependencyObject depObject, DependencyPropertyChangedEventArgs e)
        {
            RComparePropertyControl control = depObject as RComparePropertyControl;
            // The value is passed on with an "as" cast, so null clears the model's result.
            control.ComparePropertyModel.CompareResalt = e.NewValue as RCompareResalt;
        }
        #endregion

        #region BaseObject

        public static readonly DependencyProperty BaseObjectProperty =
            DependencyProperty.Register(
                "BaseObject", typeof(RBaseObject),
                typeof(RComparePropertyControl),
                new UIPropertyMetadata(
                    null,
                    OnBaseObjectChanged));

        public RBaseObject BaseObject
        {
            get { return (RBaseObject)GetValue(BaseObjectProperty); }
            set { SetValue(BaseObjectProperty, value); }
        }

        static void OnBaseObjectChanged(DependencyObject depObject, DependencyPropertyChangedEventArgs e)
        {
            RComparePropertyControl control = depObject as RComparePropertyControl;
            control.ComparePropertyModel.BaseObject = e.NewValue as RBaseObject;
        }
        #endregion

        #region ComparedObject

        /// <summary>
        /// Bindings and styles must use the registered name "ComparedObject", not the field name.
        /// </summary>
        public static readonly DependencyProperty otherObjectProperty =
            DependencyProperty.Register(
                "ComparedObject", typeof(RBaseObject),
                typeof(RComparePropertyControl),
                new UIPropertyMetadata(
                    null,
                    OnOtherObjectChanged));

        public RBaseObject ComparedObject
        {
            get { return (RBaseObject)GetValue(otherObjectProperty); }
            set { SetValue(otherObjectProperty, value); }
        }

        /// <summary>
        /// Forwards to the model, which raises CompareResalt and ListCr so bindings read them
        /// again.
        /// </summary>
        static void OnOtherObjectChanged(DependencyObject depObject, DependencyPropertyChangedEventArgs e)
        {
            RComparePropertyControl control = depObject as RComparePropertyControl;
            control.ComparePropertyModel.ComparedObject = e.NewValue as RBaseObject;
        }
        #endregion
        /// <summary>
        /// The converter instance is discarded; only its construction runs here.
        /// </summary>
        static RComparePropertyControl()
        {
            new TreeViewLineHeightConverter();
        }
		public RComparePropertyControl()
		{
			this.InitializeComponent();
#if DEBUG
            // If this file exists, its parsed XAML replaces the compiled content. A parse failure
            // is shown in a message box and the compiled content stays. A root that is not a
            // FrameworkElement leaves Content null.
            var path = @"d:\2.08.0000\TestInterfase\CompareObjectTest.xaml";
            if(System.IO.File.Exists(path))
            {
                try
                {
                    string xamlText = System.IO.File.ReadAllText(path, System.Text.Encoding.UTF8);
                    Content = XamlReader.Parse(xamlText) as FrameworkElement;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString());
                }
            }
#endif
       }
    }
}
