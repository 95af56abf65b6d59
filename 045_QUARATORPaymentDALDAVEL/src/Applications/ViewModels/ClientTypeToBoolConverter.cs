/*
 * Maps EClientType to a bool for bindings such as paired radio buttons. The converter parameter
 * "INDIVIDUAL" or "LEGAL" names the client type that counts as true. ConvertBack turns the bool
 * back into a client type and returns the other type when the bool is false.
 */
using System;
using System.Windows.Data;
using QUARATOR.Payment.LetterOfCredit;


namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
	[ValueConversion(typeof(EClientType), typeof(bool))]
	public class ClientTypeToBoolConverter : IValueConverter
	{
		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			bool res = false;
			
			// A non-enum value, a null parameter or any other parameter text yields false. The
			// parameter text is matched exactly, including case.
			if (value is EClientType && parameter != null)
			{
				EClientType v = (EClientType)value;
				if (v == EClientType.IndividualPerson && parameter.ToString() == "INDIVIDUAL")
					res = true;
				else if (v == EClientType.LegalPerson && parameter.ToString() == "LEGAL")
					res = true;
			}

			return res;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (parameter != null)
			{
				if ((parameter.ToString() == "INDIVIDUAL"))
				{
					// The direct cast throws if value is null or not a bool.
					if (((bool)value) == true)
					{
						return EClientType.IndividualPerson;
					}
					else
					{
						return EClientType.LegalPerson;
					}
				}
				else if (parameter.ToString() == "LEGAL")
				{
				   if (((bool)value) == true)
				   {
					   return EClientType.LegalPerson;
				   }
				   else
				   {
					   return EClientType.IndividualPerson;
				   }
				}
			}

			// A null or unrecognised parameter returns null instead of a client type.
			return null;
		}

		#endregion
	}
}
