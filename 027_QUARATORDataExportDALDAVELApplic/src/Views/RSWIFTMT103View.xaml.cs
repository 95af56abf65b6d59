/*
 * Code-behind for a WPF form of MT103 fields that shows the expected format of whichever input
 * gets focus in the FormatField text box. Fixed fields are resolved by message type, field number
 * and optional letter through RSWIFTMessageTypicalField. For any other input, the field number is
 * cut from the element name. The option letter comes from whichever option radio button is
 * checked, and the shown text is the matching item's ShortName from a standard collection. Both
 * paths rely on XAML element names following the pattern "Field" + number + suffix.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Collection;
using QUARATOR.Controls;
using QUARATOR.Core;
using QUARATOR.DataExport;
using QUARATOR.View.Core;

namespace QUARATOR.DataExport.DALDAVEL.Applications.Views
{
	public partial class RSWIFTMT103View : RContentControl
	{
		public RSWIFTMT103View()
		{
			// Loads the XAML, which registers the element names that the FindName lookups below
			// depend on.
			this.InitializeComponent();

		}

		/// <summary>
		/// Reports whether the radio button named "Field" + number + "_" + option exists and is
		/// checked, for example "Field50_K" for field "50" and option "K". Returns false when no
		/// such element exists, when it is not a RadioButton, or when IsChecked is null.
		/// </summary>
		private bool IsNeededOptionCheckBoxChecked(string fieldNumber, string option)
		{
			RadioButton optionCheckBox = this.FindName("Field" + fieldNumber + "_" + option) as RadioButton;

			if (optionCheckBox != null)
				if (optionCheckBox.IsChecked != null)
					return optionCheckBox.IsChecked.Value;

			return false;
		}

		private void UIElement_OnGotFocus(object sender, RoutedEventArgs args)
		{
			// The text box that receives the format description of the focused field.
			TextBox fieldFormatText = this.FindName("FormatField") as TextBox;

			#region SWITCH
			// Maps element names to a field number and letter. Suffixed copies such as "Field72_2"
			// or "Field71F_3" resolve to the same typical field as their base name.
			RSWIFTMessageTypicalField mesTypicalField = null;

			switch ((sender as FrameworkElement).Name)
			{
				case "Field20":
					mesTypicalField = RSWIFTMessageTypicalField.GetSWIFTTypicalField("MT103", "20");
					break;
				case "Field26T":
					mesTypicalField = RSWIFTMessageTypicalField.GetSWIFTTypicalField("MT103", "26", "T");
					break;
				case "Field23E":
					mesTypicalField = RSWIFTMessageTypicalField.GetSWIFTTypicalField("MT103", "23", "E");
					break;
				case "Field23E_2":
					mesTypicalField = RSWIFTMessageTypicalField.GetSWIFTTypicalField("MT103", "23", "E");
					break;
				case "Field23E_3":
					mesTypicalField = RSWIFTMessageTypicalField.GetSWIFTTypicalField("MT103", "23", "E");
					break;
				case "Field32A":
					mesTypicalField = RSWIFTMessageTypicalField.GetSWIFTTypicalField("MT103", "32", "A");
					break;
				case "Field32A_2":
					mesTypicalField = RSWIFTMessageTypicalField.GetSWIFTTypicalField("MT103", "32", "A");
					break;
				case "Field32A_3":
					mesTypicalField = RSWIFTMessageTypicalField.GetSWIFTTypicalField("MT103", "32", "A");
					break;
				case "Field36":
					mesTypicalField = RSWIFTMessageTypicalField.GetSWIFTTypicalField("MT103", "36");
					break;
				case "Field33B":
					mesTypicalField = RSWIFTMessageTypicalField.GetSWIFTTypicalField("MT103", "33", "B");
					break;
				case "Field33B_2":
					mesTypicalField = RSWIFTMessageTypicalField.GetSWIFTTypicalField("MT103", "33", "B");
					break;
				case "Field70":
					mesTypicalField = RSWIFTMessageTypicalField.GetSWIFTTypicalField("MT103", "70");
					break;
				case "Field72":
					mesTypicalField = RSWIFTMessageTypicalField.GetSWIFTTypicalField("MT103", "72");
					break;
				case "Field72_2":
					mesTypicalField = RSWIFTMessageTypicalField.GetSWIFTTypicalField("MT103", "72");
					break;
				case "Field72_3":
					mesTypicalField = RSWIFTMessageTypicalField.GetSWIFTTypicalField("MT103", "72");
					break;
				case "Field71A":
					mesTypicalField = RSWIFTMessageTypicalField.GetSWIFTTypicalField("MT103", "71", "A");
					break;
				case "Field71G":
					mesTypicalField = RSWIFTMessageTypicalField.GetSWIFTTypicalField("MT103", "71", "G");
					break;
				case "Field71G_2":
					mesTypicalField = RSWIFTMessageTypicalField.GetSWIFTTypicalField("MT103", "71", "G");
					break;
				case "Field71F":
					mesTypicalField = RSWIFTMessageTypicalField.GetSWIFTTypicalField("MT103", "71", "F");
					break;
				case "Field71F_2":
					mesTypicalField = RSWIFTMessageTypicalField.GetSWIFTTypicalField("MT103", "71", "F");
					break;
				case "Field71F_3":
					mesTypicalField = RSWIFTMessageTypicalField.GetSWIFTTypicalField("MT103", "71", "F");
					break;
			}
			#endregion

			if (mesTypicalField != null)
			{
				// A known fixed field shows its stored format string directly.
				fieldFormatText.Text = mesTypicalField.FormatString;
			}
			else
			{
				// Takes the two characters after "Field", so "Field59" gives "59". This requires
				// an element name of at least seven characters.
				string requriedFieldNumber = (sender as FrameworkElement).Name.Substring(5, 2);

				// Необходимо определить какая радио кнопка выбрана
				string option = string.Empty;

				// Each check overrides the previous result, so if several buttons were checked the
				// last one in the order A, B, C, D, F, K, _ would win.
				option = this.IsNeededOptionCheckBoxChecked(requriedFieldNumber, "A") == true ? "A" : option;
				option = this.IsNeededOptionCheckBoxChecked(requriedFieldNumber, "B") == true ? "B" : option;
				option = this.IsNeededOptionCheckBoxChecked(requriedFieldNumber, "C") == true ? "C" : option;
				option = this.IsNeededOptionCheckBoxChecked(requriedFieldNumber, "D") == true ? "D" : option;
				option = this.IsNeededOptionCheckBoxChecked(requriedFieldNumber, "F") == true ? "F" : option;
				option = this.IsNeededOptionCheckBoxChecked(requriedFieldNumber, "K") == true ? "K" : option;
				option = this.IsNeededOptionCheckBoxChecked(requriedFieldNumber, "_") == true ? "_" : option;

				if (option == string.Empty && option.Length > 8)
				{
					option = (sender as FrameworkElement).Name.Substring(8, 1);
				}

				if (option != string.Empty)
				{
					// Looks up the collection of option types, where each item's StringID is an
					// option letter.
					RStandardCollection messageU19 = (RStandardCollection)RStandardCollectionPull.GetStandardCollection(
							RStandardCollectionTypes.U2020130Option);
					
					RStandardCollectionItem option103OptionTyoe = 
						messageU19.FirstOrDefault(cur => cur.StringID == option) as RStandardCollectionItem;

					fieldFormatText.Text = option103OptionTyoe.ShortName;
				}
				else
				{
					// With no option selected, the format display is cleared rather than left
					// showing the previous field's text.
					fieldFormatText.Text = string.Empty;
				}
			}
		}
	}
}
