/*
 * Exposes a retail payment template and an enabled flag as dependency properties for bindings,
 * with no logic of its own beyond loading its markup. Neither property has metadata or a change
 * callback, so the template defaults to null and the flag to false.
 */
using System.Windows;
using QUARATOR.Business.PaymentTemplate;
using QUARATOR.View.Core;

namespace QUARATOR.XamlControls.SpecialControls
{
    /// <summary>
    /// Логика взаимодействия для ExternalPaymentDetailsView.xaml
    /// </summary>
    public partial class ExternalPaymentDetailsView : RContentControl
    {
        public ExternalPaymentDetailsView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Registered without a callback, so this class reacts to no change of the template.
        /// </summary>
        public static readonly DependencyProperty PaymentTemplateProperty =
            DependencyProperty.Register("PaymentTemplate", typeof(IRetailPaymentTemplate), typeof(ExternalPaymentDetailsView));
        public IRetailPaymentTemplate PaymentTemplate
        {
            get => (IRetailPaymentTemplate)GetValue(PaymentTemplateProperty);
            set => SetValue(PaymentTemplateProperty, value);
        }
        /// <summary>
        /// Defaults to false, since no metadata supplies another value.
        /// </summary>
        public static readonly DependencyProperty PaymentsIsEnabledProperty =
         DependencyProperty.Register("PaymentsIsEnabled", typeof(bool), typeof(ExternalPaymentDetailsView));


        public bool PaymentsIsEnabled
        {
            get => (bool)GetValue(PaymentsIsEnabledProperty);
            set => SetValue(PaymentsIsEnabledProperty, value);
        }
    }
}
