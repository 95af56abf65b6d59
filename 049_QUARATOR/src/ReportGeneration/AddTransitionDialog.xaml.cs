using System.Windows;

namespace QUARATOR.ReportGeneration
{
    /// <summary>
    /// Choice of a new report transition's kind: to a report (0), to an operation (1) or to a fixed
    /// operation named by its system name (2).
    /// </summary>
    public partial class AddTransitionDialog : Window
    {
        public AddTransitionDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// True only when OK was clicked with a kind chosen.
        /// </summary>
        public bool Ok { get; private set; }

        /// <summary>
        /// The chosen kind's position in the list.
        /// </summary>
        public int Rez
        {
            get { return comboBox.SelectedIndex; }
        }

        public string OperationSystemName
        {
            get { return OperationSystemNameTextBox.Text; }
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            Ok = comboBox.SelectedIndex >= 0;
            Close();
        }
    }
}
