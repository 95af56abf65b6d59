/*
 * Dialog for choosing a form type and, for the template form, a template type. Each combo box's
 * selection handler feeds its setter: TypeOfForm shows or hides the template controls, and both
 * setters decide whether OK is enabled. Ok is set only by the OK button, so after the window
 * closes the caller checks Ok before reading TypeOfForm and TypeOfTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using QUARATOR.ReportGeneration;

namespace QUARATOR.ReportGeneration
{
    /// <summary>
    /// Interaction logic for AddFormDialog.xaml
    /// </summary>
    public partial class AddFormDialog : Window
    {
        private string _typeOfForm;

        /// <summary>
        /// Тип формы: список/иерархия/шаблон
        /// </summary>
        public string TypeOfForm
        {
            get { return _typeOfForm; }
            private set
            {
                _typeOfForm = value;

                // Choosing the template form shows the template type selector and disables OK
                // until a template type is picked.
                if (_typeOfForm == "Шаблон")
                {
                    TemplateTypeComboBox.Visibility = Visibility.Visible;
                    TemplateTypeTextBlock.Visibility = Visibility.Visible;

                    // If a template type was already picked earlier, OK keeps its current state
                    // instead of being disabled.
                    if (string.IsNullOrEmpty(_typeOfTemplate))
                    {
                        OkButton.IsEnabled = false;
                    }
                }
                else
                {
                    TemplateTypeComboBox.Visibility = Visibility.Collapsed;
                    TemplateTypeTextBlock.Visibility = Visibility.Collapsed;

                    // For non-template forms the template type plays no part; OK follows only
                    // whether a form type is selected.
                    if (string.IsNullOrEmpty(_typeOfForm))
                    {
                        OkButton.IsEnabled = false;
                    }
                    else
                    {
                        OkButton.IsEnabled = true;
                    }
                }
            }
        }

        private string _typeOfTemplate;

        /// <summary>
        /// Тип шаблона: CYDALIXChart/CYDALIXGrid
        /// </summary>
        public string TypeOfTemplate
        {
            get { return _typeOfTemplate; }
            private set
            {
                _typeOfTemplate = value;

                // Any non-empty template type enables OK, without looking at the current form
                // type.
                if (!string.IsNullOrEmpty(_typeOfTemplate))
                {
                    OkButton.IsEnabled = true;
                }
                else
                {
                    OkButton.IsEnabled = false;
                }
            }
        }

        public bool Ok { get; private set; }

        public AddFormDialog()
        {
            InitializeComponent();

            comboBox.SelectionChanged += comboBox_SelectionChanged;
            TemplateTypeComboBox.SelectionChanged += TemplateTypeComboBox_SelectionChanged;
        }

        private void TemplateTypeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TypeOfTemplate = TemplateTypeComboBox.SelectedValue.ToString();
        }

        private void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TypeOfForm = comboBox.SelectedValue.ToString();
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // Ok stays false when the dialog is closed by Cancel or by the window's own close
            // button.
            Ok = true;
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
