/*
 * Builds the window from its XAML layout, and the button click handler simply closes it.
 */
using System.Windows;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
	public partial class PaymentTemplateParamsRuleWindow : Window
	{
		public PaymentTemplateParamsRuleWindow()
		{
			this.InitializeComponent();
		}

		private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
		{
			this.Close();
		}
	}
}
