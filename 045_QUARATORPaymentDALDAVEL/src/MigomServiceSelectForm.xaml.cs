namespace QUARATOR.Payment.DALDAVEL
{
    using System.Windows;
    using QUARATOR.Controls;
    using QUARATOR.Core;
    using QUARATOR.Core.OperationEngine;

    /// <summary>
    /// Stage window for choosing a Migom service for a transfer with a variable denomination:
    /// shows the destination country, place and receiving currency that the phase hands in.
    /// </summary>
    public partial class MigomServiceSelectForm : System.Windows.Controls.Page
    {
        private RForm frm;

        public MigomServiceSelectForm()
        {
            InitializeComponent();
        }

        public void SaveParams(IScriptState p_SS, RForm p_Form, StringWrapper p_nCountryCode, StringWrapper p_sPopulationAggregateName, StringWrapper p_nCurrencyCode)
        {
            frm = p_Form;

            txtCountryCode.Text = p_nCountryCode.Value;
            txtPopulationAggregateName.Text = p_sPopulationAggregateName.Value;
            txtCurrencyCode.Text = p_nCurrencyCode.Value;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            frm.Close();
        }
    }
}
