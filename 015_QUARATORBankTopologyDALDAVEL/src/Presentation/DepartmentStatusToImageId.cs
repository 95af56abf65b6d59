/*
 * Maps a department status to a text key for a WPF binding. A status outside the four handled
 * ones, null, or a value of another type gives an empty string. The keys match the prefixes of the
 * Images properties that DepartmentToStatusImageConverter picks for the same statuses.
 */
using System;
using System.Windows.Data;
using QUARATOR.Business.BankTopology;

namespace QUARATOR.BankTopology.DALDAVEL.Presentation
{
	[ValueConversion(typeof(RDepartmentStatus), typeof(string))]
	public class DepartmentStatusToImageId : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			string returnValue = string.Empty;

			if (value != null && value is RDepartmentStatus)
			{
				RDepartmentStatus status = (RDepartmentStatus)value;

				switch (status)
				{
					case RDepartmentStatus.Bank:
						returnValue = "Bank";
						break;
					case RDepartmentStatus.Branch:
						returnValue = "Branch";
						break;
					// The key is not always the enum name: Department maps to "Office" and
					// Division to "Depart".
					case RDepartmentStatus.Department:
						returnValue = "Office";
						break;
					case RDepartmentStatus.Division:
						returnValue = "Depart";
						break;
				}
			}

			return returnValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return null;
		}
	}
}
