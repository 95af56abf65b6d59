/*
 * Links a numeric text box to an ISum object so that the sum's Amount and the box's Value stay in
 * step in both directions. Setting Summa moves the PropertyChanged subscription from the old sum
 * to the new one, takes FractionPart from the new currency's CRRM and copies Amount into Value.
 * After that, Amount changes reach Value through NewSumOnPropertyChanged, and text edits write
 * Value back into Summa.Amount. The _isChangeAmount flag is shared by both paths so that each
 * write does not echo back.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using System.ComponentModel;
using System.Windows.Markup;

using QUARATOR.Business.Money;

namespace QUARATOR.Controls.Xaml
{
    /// <summary>
    /// Текстовое поле для органиченного ввода денег
    /// </summary>
    [ContentProperty("Summa")]
    public class RCurrencyBox : RNumberTextBox
    {
        /// <summary>
        /// False only while OnTextChanged writes Summa.Amount, so the Amount notification it raises
        /// is ignored rather than pushed back into Value.
        /// </summary>
        bool _isChangeAmount = true;

        ///<summary>
        ///Суммам <seealso cref="ISum"/>
        ///</summary>
        ///<example>
        ///Пример использования
        ///<code>
        ///&lt;ContentControl ...&gt;
        ///   &lt;controls:RCurrencyBox&gt;
        ///       &lt;controls:RCurrencyBox.Summa&gt;
        ///           &lt;business:Sum Amount="{Binding Summa}" Currency="{Binding CurrencyCase[1]}" /&gt;
        ///       &lt;/controls:RCurrencyBox.Summa&gt;
        ///   &lt;/controls:RCurrencyBox&gt;
        ///&lt;/ContentControl&gt;</code></example>
        public ISum Summa
        {
            get { return (ISum)GetValue(SummaProperty); }
            set { SetValue(SummaProperty, value); }
        }

        public static readonly DependencyProperty SummaProperty = DependencyProperty.Register("Summa", typeof(ISum), typeof(RCurrencyBox), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnSumChanged)));
        public static void OnSumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RCurrencyBox a = d as RCurrencyBox;
            if (a == null) return;

            // Unsubscribing the old sum stops a replaced sum from still driving this box.
            if (e.OldValue != null)
            {
                ISum oSum = e.OldValue as ISum;
                oSum.PropertyChanged -= a.NewSumOnPropertyChanged;
            }
            if (e.NewValue != null)
            {
                if (e.NewValue is ISum)
                {
                    ISum nSum = e.NewValue as ISum;
                    nSum.PropertyChanged += a.NewSumOnPropertyChanged;
                    a.FractionPart = nSum.Currency.CRRM;
                }
            }

            // A null Summa or null Amount clears Value.
            if (a.Summa != null && a.Summa.Amount != null)
                a.Value = a.Summa.Amount;
            else
                a.Value = null;
        }

        private void NewSumOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            ISum sum = sender as ISum;
            switch (args.PropertyName)
            {
                case "Amount":
                    // Skipped when the change came from this box's own text edit.
                    if (_isChangeAmount)
                    {
                        if (sum != null && sum.Amount != null)
                            Value = sum.Amount;
                        else
                            Value = null;
                    }
                    break;
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            // The order matters: clear the flag, write Amount, then restore the flag.
            _isChangeAmount = false;

            // Empty text leaves Value null, so Amount becomes 0, but the box is not refilled with
            // 0 because the flag is still false.
            if (Summa != null && Value != null) Summa.Amount = Value.Value;
            else if (Summa != null) Summa.Amount = 0;

            _isChangeAmount = true;
        }
    }
}
