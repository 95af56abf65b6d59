/*
 * A RTextBox variant with a Separator string (default ",") and a SeparateValues flag (default
 * true). Its only behaviour is in OnApplyTemplate, which fills an empty Watermark with "," when
 * SeparateValues is true. Separator is not read anywhere in this class.
 */
namespace QUARATOR.Controls.Xaml
{
    using System.Windows;
    using System.Windows.Controls;

    using QUARATOR.Core;

    /// <summary>
    /// Tectbox , который поддерживает мультииспользование
    /// </summary>
    public class RParamTextBox : RTextBox
    {
        #region Static Fields

        /// <summary>
        /// Both properties are registered with TextBox, not this class, as the owner type.
        /// </summary>
        public static readonly DependencyProperty SeparatorProperty =
            DependencyProperty.Register(
                "Separator", 
                typeof(string), 
                typeof(TextBox), 
                new UIPropertyMetadata(",", null, null));

        public static readonly DependencyProperty SeparateValuesProperty =
            DependencyProperty.Register(
                "SeparateValues", 
                typeof(bool), 
                typeof(TextBox), 
                new UIPropertyMetadata(true, null, null));


        #endregion

        #region Public Properties

        public string Separator
        {
            get { return (string)this.GetValue(SeparatorProperty); }
            set { this.SetValue(SeparatorProperty, value); }
        }

        /// <summary>
        /// Разделять Значения
        /// </summary>
        public bool SeparateValues
        {
            get { return (bool)this.GetValue(SeparateValuesProperty); }
            set { this.SetValue(SeparateValuesProperty, value); }
        }

        #endregion

        #region Public Methods and Operators

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The watermark is always the literal ",", whatever Separator holds. A watermark that
            // was already set is left unchanged.
            if (string.IsNullOrEmpty(Watermark) && SeparateValues)
            {
                Watermark = ",";
            }
        }

        #endregion

        #region Methods

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
        }

        public RParamTextBox()
        {
            
        }

        #endregion
    }
}
