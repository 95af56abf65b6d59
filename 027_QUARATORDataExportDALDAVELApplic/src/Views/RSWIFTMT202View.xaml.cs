/*
 * Shows a format hint for the SWIFT MT202 input that has just received focus, writing it into the
 * text box named FormatField. The focus handler first matches the focused control's name against a
 * fixed set of field names, each tied to a typical field definition. For any other name, it takes
 * a field number from the name and checks which option radio button is selected for it. It then
 * looks up that option in the MT202 standard collection and shows its short name.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Collection;
using QUARATOR.Controls.Data;
using QUARATOR.Controls.Xaml;
using QUARATOR.View.Core;

namespace QUARATOR.DataExport.DALDAVEL.Applications.Views
{
    /// <summary>
    /// Interaction logic for RSWIFTMT202View.xaml
    /// </summary>
    public partial class RSWIFTMT202View : RContentControl
    {
        public RSWIFTMT202View()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Finds the radio button named "Field" + fieldNumber + "_" + option, for example
        /// "FieldB56_A" for "B56" and "A". Returns false when no such control exists, when the
        /// control is not a RadioButton, or when its checked state is null.
        /// </summary>
        private bool IsNeededOptionCheckBoxChecked(string fieldNumber, string option)
        {
            RadioButton fieldOptionCheckBox = FindName("Field" + fieldNumber + "_" + option) as RadioButton;

            if (fieldOptionCheckBox != null && fieldOptionCheckBox.IsChecked != null)
                return (bool)(fieldOptionCheckBox.IsChecked != null ? fieldOptionCheckBox.IsChecked.Value : false);

            return false;

        }

        private void UIElement_OnGotFocus(object sender, RoutedEventArgs args)
        {
            TextBox txtFormat = FindName("FormatField") as TextBox;
            string fieldNumber;
            RSWIFTMessageTypicalField messageField = null;

            // Controls with suffixes like _2 and _3 share one definition with their base field.
            // Names starting with "FieldA" pass 1 as the last argument, and names starting with
            // "FieldB" pass 2.
            switch ((sender as FrameworkElement).Name)
            {
                case ("FieldA20"):
                    {
                        messageField = RSWIFTMessageTypicalField.GetSWIFTTypicalField("MT202", "20", string.Empty, 1);
                        break;
                    }
                case ("FieldA21"):
                    {
                        messageField = RSWIFTMessageTypicalField.GetSWIFTTypicalField("MT202", "21", string.Empty, 1);
                        break;
                    }
                case ("FieldA32A"):
                case ("FieldA32A_2"):
                case ("FieldA32A_3"):
                    {
                        messageField = RSWIFTMessageTypicalField.GetSWIFTTypicalField("MT202", "32", "A", 1);
                        break;
                    }
                case ("FieldA72"):
                case ("FieldA72_2"):
                case ("FieldA72_3"):
                    {
                        messageField = RSWIFTMessageTypicalField.GetSWIFTTypicalField("MT202", "72", string.Empty, 1);
                        break;
                    }
                case ("FieldB70"):
                    {
                        messageField = RSWIFTMessageTypicalField.GetSWIFTTypicalField("MT202", "70", string.Empty, 2);
                        break;
                    }
                case ("FieldB72"):
                case ("FieldB72_2"):
                case ("FieldB72_3"):
                    {
                        messageField = RSWIFTMessageTypicalField.GetSWIFTTypicalField("MT202", "72", string.Empty, 2);
                        break;
                    }
                case ("FieldB33B"):
                case ("FieldB33B_2"):
                    {
                        messageField = RSWIFTMessageTypicalField.GetSWIFTTypicalField("MT202", "33", "B", 2);
                        break;
                    }
            }

            if (messageField != null)
                txtFormat.Text = messageField.FormatString;
            else
            {
                // Takes the three characters after "Field", so a name such as "FieldB56A" gives
                // "B56". This assumes the control name is at least eight characters long.
                fieldNumber = (sender as FrameworkElement).Name.Substring(5, 3);
                string option = string.Empty;
                // The options are checked in a fixed order, and each checked one overwrites the
                // result. If several were checked, the last one in the list (A, B, C, D, F, K, _)
                // would win.
                option = IsNeededOptionCheckBoxChecked(fieldNumber, "A") ? "A" : option;
                option = IsNeededOptionCheckBoxChecked(fieldNumber, "B") ? "B" : option;
                option = IsNeededOptionCheckBoxChecked(fieldNumber, "C") ? "C" : option;
                option = IsNeededOptionCheckBoxChecked(fieldNumber, "D") ? "D" : option;
                option = IsNeededOptionCheckBoxChecked(fieldNumber, "F") ? "F" : option;
                option = IsNeededOptionCheckBoxChecked(fieldNumber, "K") ? "K" : option;
                option = IsNeededOptionCheckBoxChecked(fieldNumber, "_") ? "_" : option;
                if (option == string.Empty && option.Length > 8)
                    option = (sender as FrameworkElement).Name.Substring(9, 1);

                // With no option found, the hint is cleared so that text from a previously focused
                // field does not stay visible.
                if (option != string.Empty)
                {
                    RStandardCollection fieldCollection = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.SWIFT_MT202Fields);
                    // Matches the selected option letter against each collection item's StringID
                    // and uses the first match.
                    RStandardCollectionItem field = fieldCollection.FirstOrDefault(cur => cur.StringID == option) as RStandardCollectionItem;
                    txtFormat.Text = field.ShortName;
                }
                else
                    txtFormat.Text = string.Empty;
            }
        }
    
    }
}
