/*
 * Turns a department state into a double opacity for a WPF binding. Deleted dims to 0.5, Blocked
 * to 0.8, and any other state, null or other type stays fully opaque at 1.0.
 */
using System;
using System.Windows.Data;
using QUARATOR.Business.BankTopology;

namespace QUARATOR.BankTopology.DALDAVEL.Presentation
{
	[ValueConversion(typeof(RDepartmentState), typeof(double))]
	public class DepartmentStateToOpacityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			double opacity = 1f;

			if (value != null && value is RDepartmentState)
			{
				RDepartmentState state = (RDepartmentState)value;

				switch (state)
				{
					case RDepartmentState.Deleted:
						// The float literal widens to exactly 0.5 as a double.
						opacity = 0.5f;
						break;
					case RDepartmentState.Blocked:
						opacity = 0.8;
						break;
				}
			}

			return opacity;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return null;
		}
	}
}
