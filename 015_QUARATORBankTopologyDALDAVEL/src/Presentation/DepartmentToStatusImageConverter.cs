/*
 * Picks a 16x16 bitmap for a department from its Status, for a WPF binding whose source is the
 * whole RDepartment rather than the status alone. The bitmaps come from static Images properties.
 * A null input, an object that is not an RDepartment, or a status outside the four handled ones
 * yields null.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using QUARATOR.Business.BankTopology;
using QUARATOR.Controls;

namespace QUARATOR.BankTopology.DALDAVEL.Presentation
{
	[ValueConversion(typeof(RDepartment), typeof(BitmapImage))]
	public class DepartmentToStatusImageConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			BitmapImage returnImage = null;

			// The as cast gives null for a wrong type instead of throwing, so that case ends the
			// same way as a null input.
			RDepartment department = value as RDepartment;

			if (department != null)
			{
				switch (department.Status)
				{
					case RDepartmentStatus.Bank:
						returnImage = Images.Bank16X16BitmapImage;
						break;
					case RDepartmentStatus.Branch:
						returnImage = Images.Branch16X16BitmapImage;
						break;
					case RDepartmentStatus.Department:
						returnImage = Images.Office16X16BitmapImage;
						break;
					case RDepartmentStatus.Division:
						returnImage = Images.Depart16X16BitmapImage;
						break;
				}
			}

			return returnImage;
		}

		/// <summary>
		/// Nothing is converted back; null is returned whatever the input.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return null;
		}
	}
}
