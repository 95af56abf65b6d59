using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection;
using QUARATOR.Collection.Builder;

namespace QUARATOR.Controls.Xaml
{
    /// <summary>
    /// Base of the filter-form fields that edit one report parameter, found by ParameterName in
    /// the collection. SetParameter copies the parameter's values into Values, GetParameter copies
    /// Values back. The field is enabled when its check box "PART_CheckBox" is checked; only then
    /// do the subclasses read their box into Values.
    /// </summary>
    public class OneParametrField : Control, IDisposable
    {
        public static readonly DependencyProperty ParameterNameProperty =
            DependencyProperty.Register("ParameterName", typeof(string), typeof(OneParametrField), new UIPropertyMetadata(null));

        /// <summary>
        /// Column of a possible-values row that holds the value (the query names it VALUE).
        /// </summary>
        public static readonly DependencyProperty IDColumnProperty =
            DependencyProperty.Register("IDColumn", typeof(string), typeof(OneParametrField), new UIPropertyMetadata("VALUE"));

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(object), typeof(OneParametrField), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty EnabledBrushProperty =
            DependencyProperty.Register("EnabledBrush", typeof(Brush), typeof(OneParametrField), new UIPropertyMetadata(Brushes.White));

        public static readonly DependencyProperty DisabledBrushProperty =
            DependencyProperty.Register("DisabledBrush", typeof(Brush), typeof(OneParametrField), new UIPropertyMetadata(Brushes.LightGray));

        protected CheckBox checkBox;
        protected TextBlock textBlock;

        private readonly List<object> m_Values = new List<object>();
        private readonly List<string> m_UndoValues = new List<string>();

        public string ParameterName
        {
            get { return (string)GetValue(ParameterNameProperty); }
            set { SetValue(ParameterNameProperty, value); }
        }

        public string IDColumn
        {
            get { return (string)GetValue(IDColumnProperty); }
            set { SetValue(IDColumnProperty, value); }
        }

        /// <summary>
        /// Value shown in the field's box.
        /// </summary>
        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public Brush EnabledBrush
        {
            get { return (Brush)GetValue(EnabledBrushProperty); }
            set { SetValue(EnabledBrushProperty, value); }
        }

        public Brush DisabledBrush
        {
            get { return (Brush)GetValue(DisabledBrushProperty); }
            set { SetValue(DisabledBrushProperty, value); }
        }

        /// <summary>
        /// Type of the values the field edits.
        /// </summary>
        public RPrimitiveTypes DataType { get; set; }

        /// <summary>
        /// Parameter of the collection that the field edits; null until SetParameter finds it.
        /// </summary>
        public CydaLixParameter ParameterV { get; private set; }

        public IParameterMetaData ParameterMetaData { get; private set; }

        /// <summary>
        /// Values of the field, passed to the parameter by GetParameter.
        /// </summary>
        public List<object> Values
        {
            get { return m_Values; }
        }

        /// <summary>
        /// Texts of the box accepted so far, the last one being the current.
        /// </summary>
        protected List<string> UndoValues
        {
            get { return m_UndoValues; }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            checkBox = GetTemplateChild("PART_CheckBox") as CheckBox;
            textBlock = GetTemplateChild("PART_textBlock") as TextBlock;
        }

        protected virtual void setEnabled()
        {
            if (checkBox != null)
            {
                checkBox.IsChecked = true;
            }
        }

        protected virtual void setDisabled()
        {
            if (checkBox != null)
            {
                checkBox.IsChecked = false;
            }
        }

        /// <summary>
        /// Finds the parameter named ParameterName in the collection and takes its values.
        /// </summary>
        public virtual void SetParameter(CYDALIXCollection SQLCollection)
        {
            Values.Clear();
            UndoValues.Clear();
            ParameterV = SQLCollection == null || ParameterName == null ? null : SQLCollection.Parameters[ParameterName];
            ParameterMetaData = ParameterV == null ? null : ParameterV.ParameterMetaData;
            if (ParameterV == null)
            {
                return;
            }
            if (ParameterMetaData != null)
            {
                DataType = ParameterMetaData.ParameterType;
            }
            if (textBlock != null)
            {
                textBlock.Text = ParameterV.Caption;
            }
            foreach (object value in ParameterV.Values)
            {
                Values.Add(value);
            }
        }

        /// <summary>
        /// Passes Values on to the parameter.
        /// </summary>
        public virtual void GetParameter()
        {
            if (ParameterV == null)
            {
                return;
            }
            ParameterV.Values.Clear();
            foreach (object value in Values)
            {
                ParameterV.Values.Add(value);
            }
        }

        /// <summary>
        /// Takes the text of a box as the value; an empty text disables the field.
        /// </summary>
        protected void TextChanged(TextBox textBox)
        {
            Value = textBox.Text;
            if (String.IsNullOrEmpty(textBox.Text))
            {
                setDisabled();
            }
            else
            {
                setEnabled();
            }
        }

        /// <summary>
        /// Whether a piece of typed text can be (the start of) a value of the parameter's type.
        /// The '*' wildcard stands for any text.
        /// </summary>
        protected bool CheckValue(string value)
        {
            string text = value.Trim();
            if (text.Length == 0 || ParameterMetaData == null)
            {
                return true;
            }
            switch (ParameterMetaData.ParameterType)
            {
                case RPrimitiveTypes.Number:
                case RPrimitiveTypes.Int:
                    double number;
                    return text == "-" || text == "*"
                        || double.TryParse(text.TrimEnd('.', ','), NumberStyles.Any, CultureInfo.CurrentCulture, out number)
                        || double.TryParse(text.TrimEnd('.', ','), NumberStyles.Any, CultureInfo.InvariantCulture, out number);
                case RPrimitiveTypes.Date:
                    foreach (char c in text)
                    {
                        if (!Char.IsDigit(c) && ".,/-: *".IndexOf(c) < 0)
                        {
                            return false;
                        }
                    }
                    return true;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Puts back the last accepted text of the box.
        /// </summary>
        protected void _Undo(TextBox textBox)
        {
            textBox.Text = UndoValues.Count > 0 ? UndoValues[UndoValues.Count - 1] : String.Empty;
        }

        public virtual void Dispose()
        {
            checkBox = null;
            textBlock = null;
        }
    }
}
