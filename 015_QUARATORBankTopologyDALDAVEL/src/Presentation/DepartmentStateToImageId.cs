/*
 * Maps a department state to a text key for a WPF binding: Deleted gives "Delete", Blocked gives
 * "Lock", and any other state gives an empty string.
 */
using System;
using System.Windows.Data;
using QUARATOR.Business.BankTopology;

namespace QUARATOR.BankTopology.DALDAVEL.Presentation
{
	[ValueConversion(typeof(RDepartmentState), typeof(string))]
	public class DepartmentStateToImageId : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			string returnValue = string.Empty;

			// The is check also fails for null, so a null or wrongly typed value falls through to
			// the empty string.
			if (value != null && value is RDepartmentState)
			{
				RDepartmentState state = (RDepartmentState)value;

				switch (state)
				{
					case RDepartmentState.Deleted:
						returnValue = "Delete";
						break;
					case RDepartmentState.Blocked:
						returnValue = "Lock";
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
